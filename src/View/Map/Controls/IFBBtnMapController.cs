/*
 * Bound to an FBBtnMapView through Init; CheckFBPromo is then called separately.
 */
using BubbleBirds5.View.Facebook;

namespace View.Map.Controls
{
    public interface IFBBtnMapController
    {
        void Init(FBBtnMapView btnViewReference);
        void CheckFBPromo();
    }
}
