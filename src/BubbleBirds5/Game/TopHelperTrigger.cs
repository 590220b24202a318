/*
 * Reports a top helper hit each time an object leaves its collider. In normal levels that collider
 * is enabled only while fire bullets are launched.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Level;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
	public class TopHelperTrigger : MonoBehaviour
	{
		[SerializeField] private BoxCollider2D _collider;

		private bool _isInit;
		
		public void Init()
		{
			if (!_isInit)
			{
				// The handlers are updated now and again each time a level becomes ready.
				ReAddHandlers();
				GameEventManager.Instance.LevelReadyAction += OnLevelReady;
				_isInit = true;
			}
		}

		private System.Action ReAddHandlers()
		{
			// Removing before adding keeps at most one SetTrigger subscription across repeated
			// level-ready events. In other level types the collider's enabled state is left
			// unchanged.
			GameEventManager.Instance.BirdLaunchAction -= SetTrigger;
            if (LevelController.Instance.CurrentLevel.Type == LevelType.Normal)
			{
				GameEventManager.Instance.BirdLaunchAction += SetTrigger;
			}
			return null;
		}

		private void OnLevelReady()
		{
			ReAddHandlers();
		}

		private void SetTrigger(BulletType type)
		{
			_collider.enabled = (type == BulletType.TypeFire);
		}

		/// <summary>
		/// Process collision with top helper object.
		/// </summary>
		/// <param name="collidedObject">Collided object.</param>
		private void OnTriggerExit2D(Collider2D collidedObject)
		{
			GameEventManager.Instance.ReportTopHelperHit();
		}

		private void OnDestroy()
		{
			// Unsubscribes only while the event manager still exists.
			if (GameEventManager.Exist)
			{
				GameEventManager.Instance.BirdLaunchAction -= SetTrigger;
				GameEventManager.Instance.LevelReadyAction -= OnLevelReady;
			}
		}
	}
}
