/*
 * Routes asset requests to one BundleLoadData child object per bundle name, so requests for the
 * same bundle share a single load. Each new loader is parented under this singleton's GameObject
 * and started at once. It reports back through two callbacks: OnUpdateLoadRequest destroys loaders
 * that reached fail or complete, and OnCompleteRequest removes each finished request from every
 * registered pack, firing a pack once it is empty. While any loader exists, Update polls them once
 * per second and restarts those whose progress stalled.
 */
namespace BubbleBirds5.Bundle
{
	using System.Collections.Generic;

	using UnityEngine;

	using Melteria.Logger;
	using Melteria.Logger.Logic.LogProvider;

	using CalveVel.Helpers.Singleton;
	using CalveVel.Download;

	using System;

	public class AssetBundleLoader : PermanentSingleton<AssetBundleLoader>
	{
		/// <summary>
		/// Seconds between stall checks in Update; _timer accumulates frame time toward this value.
		/// </summary>
		private float _checkTime = 1f;
		private float _timer;
		/// <summary>
		/// Active loaders, at most one per bundle name, because AddRequest reuses any loader it
		/// finds by name.
		/// </summary>
		private List<BundleLoadData> _allRequest = new List<BundleLoadData>();
		/// <summary>
		/// Packs still waiting on some of their requests; a pack is dropped once CheckCompleted
		/// reports it empty.
		/// </summary>
		private List<PackRequestLoadAsset> _allPacks = new List<PackRequestLoadAsset>();

		public void LoadAsset<T>(RequestLoadAsset<T> addRequest) where T : UnityEngine.Object
		{
			AddRequest(addRequest);
		}

		public void LoadAsset(PackRequestLoadAsset addRequest)
		{
			// A pack already registered is rejected, and its callback is fired at once through
			// ForceComplete.
			if (!_allPacks.Contains(addRequest))
			{
				if (addRequest.AllRequest.Count > 0)
				{
					_allPacks.Add(addRequest);
					for (int i = 0; i < addRequest.AllRequest.Count; i++)
					{
						AddRequest(addRequest.AllRequest[i]);
					}
				}
				else
				{
					// An empty pack is never stored; CheckCompleted finds zero requests and
					// invokes its callback right away.
					addRequest.CheckCompleted();
				}
			}

			else
			{
				Debug.LogError("Error!!! AssetBundleLoader already contain request pack!");
				addRequest.ForceComplete();
			}
		}

		public static string GetBundlePath(string bundleName)
		{
			// Example: bundle "ui" resolves to persistentDataPath + "/Data/(xhd) ui".
			string path = Application.persistentDataPath + "/Data/(xhd) " + bundleName;
			return path;
		}

		private BundleLoadData FindRequest(string nameBundle)
		{
			return _allRequest.Find((val) => { return val.NameBundle == nameBundle; });
		}

		private void AddRequest(IRequestLoadAsset addRLA)
		{
			try
			{
				// A request for a bundle that is already loading joins that loader's queue instead
				// of opening the file again.
				BundleLoadData currentBundle = FindRequest(addRLA.BundleName);
				if (currentBundle != null)
				{
					currentBundle.AddRequest(addRLA);
				}
				else
				{
					GameObject newBundleObj = new GameObject(addRLA.BundleName);
					newBundleObj.transform.SetParent(AssetBundleLoader.Instance.gameObject.transform);
					currentBundle = newBundleObj.AddComponent<BundleLoadData>();
					currentBundle.Init(addRLA.BundleName, OnUpdateLoadRequest, OnCompleteRequest);
					currentBundle.AddRequest(addRLA);
					_allRequest.Add(currentBundle);
					currentBundle.StartLoadBundle();
					// Resets the stall timer so the new loader gets a full interval before its
					// first progress check.
					RestartCheckRequest();
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("AssetBundleLoader: Exception load bundle" + ex);
			}
		}

		private void OnCompleteRequest(IRequestLoadAsset rla)
		{
			// A request may belong to several packs, so it is removed from each one; i-- keeps the
			// index on the element that shifted into the removed slot.
			for (int i = 0; i < _allPacks.Count; i++)
			{
				PackRequestLoadAsset pack = _allPacks[i];
				pack.Remove(rla);
				if (pack.CheckCompleted() == true)
				{
					_allPacks.RemoveAt(i);
					i--;
				}
			}
		}

		private void OnUpdateLoadRequest()
		{
			for (int i = 0; i < _allRequest.Count; i++)
			{
				BundleLoadData request = _allRequest[i];
				// Runs on every loader state change and sweeps all finished loaders, not only the
				// one that reported. Destroy triggers BundleLoadData.OnDestroy.
				if (request.State == StateLoadBundle.fail || request.State == StateLoadBundle.complete)
				{
					Destroy(request.gameObject);
					_allRequest.RemoveAt(i);
					i--;
				}
			}
		}

		private void RestartCheckRequest()
		{
			_timer = 0;
		}

		private void Update()
		{

			if (_allRequest.Count > 0)
			{
				_timer += Time.deltaTime;
				if (_timer >= _checkTime)
				{
					_timer = 0;
					CheckRequestState();
				}
			}
			else
			{
				_timer = 0;
			}
		}

		private void CheckRequestState()
		{
			foreach (BundleLoadData data in _allRequest)
			{
				// A false result means progress did not advance on three checks, so the loader is
				// restarted from scratch.
				if (!data.CheckRequestState())
				{
					data.RestartLoadBundle();
				}
			}
		}

	}
}
