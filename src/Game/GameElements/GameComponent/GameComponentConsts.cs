/*
 * String constants shared by the component JSON parsers: the keys read from mod objects, the
 * ModType values that choose a component type, and the sarcophagus parameter key. ComponentModel
 * and ComponentsManager switch on the type values, which is only possible because they are
 * constants.
 */
namespace Game.GameElements.GameComponent
{
    /// <summary>
    /// Holds all keys for components
    /// </summary>
    public class GameComponentConsts
    {
        // Json keys
        public const string ModKey = "Modificator";
        public const string ModTypeKey = "ModType";
        public const string ModParamsKey = "ModParams";
        public const string LockCenterKey = "LockCenter";
        public const string LinkAngleKey = "LinkAngle";
        public const string NextLinkKey = "NextLink";
        public const string LinksArrayKey = "LinksArray";
        
        // Component types names
        public const string ObsoleteCloudKey = "cloud";
        public const string CloudKey = "Cloud";
        public const string ChainLinkKey = "ChainLink";
        public const string ChainLockKey = "ChainLock";
        public const string SarcophagusKey = "Sarcophagus";
        
        //Sarcophagus Params
        public const string SarcInitStateKey = "SarcInitState";
    }
}
