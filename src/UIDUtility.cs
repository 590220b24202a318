/*
 * Both methods return DeviceId.GetId(), so the cross-promo ID is the same value as the device ID.
 */
using DeviceId = Melteria.DeviceId;
using UnityEngine;

public class UIDUtility : MonoBehaviour 
{
	public static string GetDeviceID()
	{
		return DeviceId.DeviceId.GetId();
	}
	public static string GetCrossPromoID()
	{
		return DeviceId.DeviceId.GetId();
	}
}
