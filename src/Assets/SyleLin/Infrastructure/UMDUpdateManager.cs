/*
 * Keeps one persistent Unity GameObject whose component relays Unity's application quit and pause
 * messages as C# events and starts coroutines for IUMDCoroutine callers. Instance creates the
 * object on first use, and Awake keeps the first component and destroys the GameObject of any
 * later one.
 */
using System;
using System.Collections;
using Assets.SyleLin.Engine.Interfaces;
using UnityEngine;

namespace Assets.SyleLin.Infrastructure
{
	public class UMDUpdateManager : MonoBehaviour,IUMDCoroutine
	{
		public GameObject GameObject
		{
			get { return gameObject; }
		}

		public event EventHandler ApplicationQuit;

		protected void OnApplicationQuit()
		{
			ApplicationQuit?.Invoke(this,new EventArgs());
		}

		public event EventHandler<EventArgs<bool>> ApplicationPause;

		protected void OnApplicationPause(bool pauseStatus)
		{
			ApplicationPause?.Invoke(this, new EventArgs<bool>(pauseStatus));
		}

		private static readonly object _lockObject = new object();
		private static UMDUpdateManager _instance;

		public static bool WasDestroyed { get; private set; }

		public static UMDUpdateManager Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_lockObject)
					{
						if (_instance == null)
						{
							var singletonObject = new GameObject("Singleton: " + typeof(UMDUpdateManager));
							_instance = singletonObject.AddComponent<UMDUpdateManager>();
						}
					}
				}

				return _instance;
			}
		}

		protected void Awake()
		{
			// Trace: Instance calls AddComponent, which runs Awake while _instance is still null,
			// so that first component claims the slot and is kept across scene loads.
			if (_instance)
			{
				DestroyImmediate(this.gameObject);
			}
			else
			{
				_instance = GetComponent<UMDUpdateManager>();
				DontDestroyOnLoad(this.gameObject);
			}
		}

		private void OnDestroy()
		{
			WasDestroyed = true;
		}

		#region Implementation of IUMDCoroutine

		Coroutine IUMDCoroutine.StartCoroutine(IEnumerator routine)
		{
			// The explicit implementation forwards to MonoBehaviour.StartCoroutine, so the routine
			// runs on this persistent object.
			return StartCoroutine(routine);
		}

		#endregion
	}
}
