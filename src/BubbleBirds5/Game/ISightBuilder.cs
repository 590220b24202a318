/*
 * Declares a sight builder that can be switched on, initialised and built from SightBuildData.
 */
namespace BubbleBirds5.Game
{
    public interface ISightBuilder
    {
        bool IsActive { get; set; }
        void Init();
        void BuildSight(SightBuildData data);
    }
}
