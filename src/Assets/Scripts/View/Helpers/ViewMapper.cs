/*
 * Singleton registry that hands out scene view components by their type. Awake fills a type-keyed
 * dictionary from serialized fields, and GetView looks the requested type up, returning null for a
 * type that was never registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.QuestSystem.View.View;
using CalveVel.Helpers.Singleton;

namespace Assets.Scripts.View.Helpers
{
    public class ViewMapper : Singleton<ViewMapper>
    {
        private readonly Dictionary<Type, object> _viewMapper = new Dictionary<Type, object>();

        [SerializeField]
        private QuestNewsWindow _questNewsWindow;
        
        
        public T GetView<T>()
        {
            var result = (T) Resolve(typeof(T));
            return result;
        }

        private object Resolve(Type viewType)
        {
            return !_viewMapper.ContainsKey(viewType) ? null : _viewMapper[viewType];
        }

        private void Awake()
        {
            InitMapper();
        }

        void Update()
        {

        }

        private void InitMapper()
        {
            // Registers the serialized QuestNewsWindow under its own type, which is the single
            // entry GetView can resolve.
            _viewMapper[typeof(QuestNewsWindow)] = _questNewsWindow;
        }
    }
}
