/*
 * Describes one typed asset request by asset name, bundle name and type. It carries the success
 * and failure callbacks that BundleLoadData invokes through the IRequestLoadAsset interface, plus
 * a caller data object passed back on success.
 */
namespace BubbleBirds5.Bundle
{
	using System;

	using Melteria.Logger;

	public sealed class FailRequestLoad
	{
		public LoadAssetErrorCode code;
		public string msgError = string.Empty;
	}

	public sealed class RequestLoadAsset<T> : IRequestLoadAsset where T : UnityEngine.Object
	{
		private string _nameAsset = string.Empty;
		private string _nameBundle = string.Empty;

		private Type _typeData;
		private Action<T, object> _onLoad;
		private Action<FailRequestLoad> _onFail;
		private object _data;
		public RequestLoadAsset(string nameAsset, string nameBundle, Action<T, object> onLoad, Action<FailRequestLoad> onFail, object data = null)
		{
			_typeData = typeof(T);
			_nameAsset = nameAsset;
			_nameBundle = nameBundle;
			_onLoad = onLoad;
			_onFail = onFail;
			_data = data;
		}

		string IRequestLoadAsset.AssetName
		{
			get
			{
				return _nameAsset;
			}
		}

		string IRequestLoadAsset.BundleName
		{
			get
			{
				return _nameBundle;
			}
		}

		Type IRequestLoadAsset.TypeData
		{
			get
			{
				return _typeData;
			}
		}

		void IRequestLoadAsset.LoadComplete(UnityEngine.Object loadAsset)
		{
			// The Target checks skip the callback when its owner is gone: for a destroyed Unity
			// object, the reference is non-null but Equals(null) is true. A static callback has a
			// null Target and is skipped as well.
			if (_onLoad != null && _onLoad.Target != null && !_onLoad.Target.Equals(null))
			{
				// as T yields null if the loaded object is not a T.
				_onLoad(loadAsset as T, _data);
			}
		}

		void IRequestLoadAsset.LoadFail(FailRequestLoad err)
		{
			// A null error is ignored entirely, with no logging and no callback.
			if (err != null)
			{
				UnityEngine.Debug.LogException(new Exception(err.msgError));
				if (_onFail != null && _onFail.Target != null && !_onFail.Target.Equals(null))//in this case destroyed MonoBehaivor rewrite to Equals, because in this case _onFail.Target != null used!!
				{
					_onFail(err);
				}
			}
		}
	}
}
