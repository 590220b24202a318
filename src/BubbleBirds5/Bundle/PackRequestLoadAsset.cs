/*
 * Groups several asset requests behind one completion callback, which fires with the stored data
 * once every grouped request has been removed.
 */
namespace BubbleBirds5.Bundle
{
	using System;
	using System.Collections.Generic;

	public class PackRequestLoadAsset
	{
		private Action<object> _onCompleteLoad;
		private object _data;
		private List<IRequestLoadAsset> _packRequest = new List<IRequestLoadAsset>();

		public PackRequestLoadAsset(Action<object> onCompleteLoad, object data = null, List<IRequestLoadAsset> packRequest = null)
		{
			if (packRequest != null)
			{
				// The list is copied, so later changes to the caller's list do not affect the
				// pack.
				_packRequest.AddRange(packRequest);
			}
			_data = data;
			_onCompleteLoad = onCompleteLoad;
		}

		public List<IRequestLoadAsset> AllRequest
		{
			get
			{
				return _packRequest;
			}
		}

		public void AddRequest(IRequestLoadAsset addRLA)
		{
			if (!_packRequest.Contains(addRLA))
			{
				_packRequest.Add(addRLA);
			}
		}

		public void Remove(IRequestLoadAsset rla)
		{
			if (_packRequest.Contains(rla))
			{
				_packRequest.Remove(rla);
			}
		}

		/// <summary>
		/// Fires the callback every time it is called with an empty list, so a caller must stop
		/// calling once it returns true; AssetBundleLoader drops the pack at that point.
		/// </summary>
		public bool CheckCompleted()
		{
			if (_packRequest.Count == 0)
			{
				if (_onCompleteLoad != null)
				{
					_onCompleteLoad(_data);
				}
				return true;
			}
			return false;

		}

		public void ForceComplete()
		{
			if (_onCompleteLoad != null)
			{
				_onCompleteLoad(_data);
			}
		}
	}
}
