/*
 * Shows or hides a blocking overlay on the map in response to the BlockerUIActive global event,
 * and mirrors that state in the shared Common.IsBlockedUI flag. The listener exists only while the
 * component is enabled. Start turns the blocker off, and OnDestroy clears the flag so it is not
 * left set after this map object is gone.
 */
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Map;
using static BubbleBirds5.Settings.GameplaySettings;
using UnityEngine;

namespace BubbleBirds5.View.Map
{
	public class BlockerUIMap : MonoBehaviour
	{
		[SerializeField]
		private GameObject _objBlocker;

		private void Start()
		{
			this.SetStateActiveBlocker(false);
		}

		private void OnEnable()
		{
			GEvents.AddListener<BlockerUIActive>(new EventsManager<GlobalEvent>.EventDelegate<BlockerUIActive>(this.OnChangeStateBlocker));
		}

		private void OnDisable()
		{
			GEvents.RemoveListener<BlockerUIActive>(new EventsManager<GlobalEvent>.EventDelegate<BlockerUIActive>(this.OnChangeStateBlocker));
		}

		private void OnDestroy()
		{
			Common.IsBlockedUI = false;
		}

		private void OnChangeStateBlocker(BlockerUIActive data)
		{
			this.SetStateActiveBlocker(data.active);
		}

		private void SetStateActiveBlocker(bool val)
		{
			// The flag and the overlay are always changed together.
			Common.IsBlockedUI = val;
			NGUITools.SetActive(this._objBlocker, val);
		}
	}
}
