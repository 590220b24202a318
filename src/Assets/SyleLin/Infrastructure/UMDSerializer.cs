/*
 * Default IUMDSerializer backed by Unity's JsonUtility, which handles public and [SerializeField]
 * fields but not properties.
 */
using Assets.SyleLin.Engine.Interfaces;
using UnityEngine;

namespace Assets.SyleLin.Infrastructure
{
	public class UMDSerializer : IUMDSerializer
	{
		public T Deserialize<T>(string value)
		{
			return JsonUtility.FromJson<T>(value);
		}

		public string Serialize(object value)
		{
			return JsonUtility.ToJson(value, true);
		}

		public UMDSerializer()
		{
		}
	}
}
