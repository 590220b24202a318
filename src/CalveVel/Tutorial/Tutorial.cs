/*
 * Holds a list of tutorial strips and looks them up by ID, by level, or by the exact runtime type
 * of the strip. Tutorial<T> adds static Default and Empty properties that build a fresh T on each
 * read and then run SetDefault or SetEmpty on it. Subclasses override those two hooks to fill
 * _strips.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CalveVel.Tutorial
{
    public class Tutorial
    {
        protected List<ITutorialStrip> _strips;

        public Tutorial()
        {
            _strips = new List<ITutorialStrip>();
        }

        public virtual void SetDefault()
        { }

        public virtual void SetEmpty()
        { }

        /// <summary>
        /// Returns the first strip with that ID in list order, or null when none matches.
        /// </summary>
        public ITutorialStrip GetStrip(string id)
        {
            return _strips.Find(x => x.ID == id);
        }

        public IEnumerable<ITutorialStrip> GetStrips(string levelID)
        {
            return _strips.FindAll(x => x.LevelID == levelID);
        }

        /// <summary>
        /// Matches on the full name of the runtime type, so a strip whose class derives from T is
        /// not found. The first match in list order is returned.
        /// </summary>
        public T GetStrip<T>() where T : ITutorialStrip
        {
            return (T)(object)_strips.Find(x => x.GetType().FullName == typeof(T).FullName);
        }

        public IEnumerable<T> GetStrips<T>() where T : ITutorialStrip
        {
            var list = _strips.FindAll(x => x.GetType().FullName == typeof(T).FullName);
            return list.Select(tutorialStrip => (T)(object)tutorialStrip).ToList();
        }
    }

    public class Tutorial<T> : Tutorial
        where T : Tutorial, new()
    {
        public static T Default
        {
            get
            {
                var tutorial = new T();
                tutorial.SetDefault();
                return tutorial;
            }
        }

        public static T Empty
        {
            get
            {
                var tutorial = new T();
                tutorial.SetEmpty();
                return tutorial;
            }
        }
    }
}
