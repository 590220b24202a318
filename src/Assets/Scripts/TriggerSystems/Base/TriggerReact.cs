/*
 * Base for a trigger's reaction. Subclasses implement Execute, and ToString prints the concrete
 * type name and Name for logs.
 */
namespace Assets.Scripts.TriggerSystems.Base
{
    public abstract class TriggerReact
    {
        public string Name;

        #region Public methods

        public abstract void Execute();

        #endregion

        #region ToString()

        public override string ToString()
        {
            string str = string.Format("[{0}] Name: {1}", GetType().Name, Name);
            return str;
        }

        #endregion
    }
}
