using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Shop.Logic
{
    /// <summary>
    /// Manager for starter packs  
    /// </summary>  
    public class StarterPackController : PermanentSingleton<StarterPackController>
    {
    }
}
