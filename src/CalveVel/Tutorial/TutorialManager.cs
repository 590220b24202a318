/*
 * Gives one shared manager per tutorial type T and hands out its current tutorial. Current is
 * created lazily on first read, from new T() followed by SetDefault. Instance builds the manager
 * through CheckInstance when none exists yet.
 */
using System;

namespace CalveVel.Tutorial
{
    public class TutorialManager<T> : IDisposable
        where T : Tutorial, new()
    {
        protected static object _lockObj = new object();
        protected static TutorialManager<T> _instance = null;
        private T _current;

        private TutorialManager()
        {
        }

        public static TutorialManager<T> Instance
        {
            get
            {
                if (_instance == null)
                {
                    CheckInstance();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Once created, the same T is returned on every later read.
        /// </summary>
        public T Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new T();
                    _current.SetDefault();
                }

                return _current;
            }
        }

        protected static void CheckInstance()
        {
            lock (_lockObj)
            {
                _instance = new TutorialManager<T>();

            }
        }

        public void LoadTutorial()
        {

        }

        public void Dispose()
        {
        }
    }
}
