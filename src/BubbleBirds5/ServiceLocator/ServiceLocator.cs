/*
 * Static registry that maps each contract type either to a ready instance or to an implementation
 * type that is built on first request. Resolve returns a stored instance if one exists. Otherwise
 * it calls the first constructor of the mapped type, resolving each parameter type the same way,
 * and stores the result so later calls get the same object. Unknown contracts resolve to null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BubbleBirds5.ServiceLocator
{
    public static class ServiceLocator
    {
        private static readonly IDictionary<Type, Type> _types = new Dictionary<Type, Type>();
        private static readonly IDictionary<Type, object> _container = new Dictionary<Type, object>();

        private static bool _enableLog = false;

        public static void ClearConteainer()
        {
            _container.Clear();
        }

        public static void ClearTypes()
        {
            _types.Clear();
        }

        /// <summary>
        /// The first instance registered for a contract wins; later calls and null instances are
        /// ignored.
        /// </summary>
        public static void Register<T>(object implementor)
        {
            if (_container.ContainsKey(typeof(T)))
            {
                if (_enableLog)
                {
                    Debug.LogFormat("[ServiceLocator] Register: object {0} already present in container", typeof(T));
                }

                return;
            }

            if (implementor == null)
            {
                if (_enableLog)
                {
                    Debug.LogErrorFormat("[ServiceLocator] Register: object of type {0} is null", typeof(T));
                }

                return;
            }

            _container[typeof(T)] = implementor;

            if (_enableLog)
            {
                Debug.LogFormat("<color=orange>[ServiceLocator] Register: {0} of type :{1}</color>", implementor, typeof(T));
            }
        }

        /// <summary>
        /// Overwrites any earlier mapping but does not replace an instance already stored for the
        /// contract.
        /// </summary>
        public static void Register<TContract, TImplentation>()
        {
            _types[typeof(TContract)] = typeof(TImplentation);
        }

        public static T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        /// <summary>
        /// Checks only type mappings, so a contract registered with an instance alone reports
        /// false.
        /// </summary>
        public static bool Exist<T>()
        {
            return _types.ContainsKey(typeof(T));
        }

        /// <summary>
        /// Removes only the instance. A type mapping remains, so the next Resolve builds a new
        /// object.
        /// </summary>
        public static void Unregister<T>()
        {
            _container.Remove(typeof(T));

            if (_enableLog)
            {
                Debug.LogFormat("[ServiceLocator] Unregister:  type :{0}", typeof(T));
            }
        }

        public static object Resolve(Type contract)
        {
            if (_container.ContainsKey(contract))
            {
                return _container[contract];
            }

            object unregisteredObject = null;
            

            if (!_types.ContainsKey(contract))
            {
                return null;
            }

            var implementor = _types[contract];
            var firstConstructor = implementor.GetConstructors()[0];
            var constructorParameters = firstConstructor.GetParameters();
            if (constructorParameters.Length == 0)
            {
                unregisteredObject = Activator.CreateInstance(implementor);
                _container[contract] = unregisteredObject;
                return unregisteredObject;
            }

            var parameters = new List<object>(constructorParameters.Length);
            foreach (ParameterInfo parameterInfo in constructorParameters)
            {
                // A parameter type that can't be resolved is passed as null. Example: with IB
                // registered as an instance and IA mapped to A, whose constructor takes IB,
                // resolving IA calls A's constructor with that instance and stores the new A under
                // IA.
                parameters.Add(Resolve(parameterInfo.ParameterType));
            }

            unregisteredObject = firstConstructor.Invoke(parameters.ToArray());
            _container[contract] = unregisteredObject;
            return unregisteredObject;
        }
    }
}
