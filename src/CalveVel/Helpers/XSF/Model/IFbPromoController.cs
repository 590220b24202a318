/*
 * Toggleable promo flag plus a getter for a promo URL string.
 */
namespace CalveVel.Helpers.XSF.Model
{
    public interface IFbPromoController
    {
        bool IsPromoEnabled { get; set; }
        
        string GetPromoUrl();
    }
}
