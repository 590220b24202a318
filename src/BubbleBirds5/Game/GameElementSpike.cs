/*
 * Spike element with the same life cycle as other simple obstacles: a starting drop disables
 * chain-link, chain-lock and cloud modifiers, and a completed final animation sends it back to the
 * pool and reports one collected bird.
 */
using BubbleBirds5.Model.Game;
using DG.Tweening;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using static BubbleBirds5.Game.AnimatorBase;

namespace BubbleBirds5.Game
{
	public class GameElementSpike : GameElementAnimated
	{
		protected override void OnInitStartedAnim(int typeAnim, object data)
		{
			var animType = ConvertType<AnimSubTypeDefault>(typeAnim);
			switch (animType)
			{
				case AnimSubTypeDefault.drop:
					SetModifiersState(new[] {GameComponentType.ChainLink, GameComponentType.ChainLock, GameComponentType.Cloud},
						GameComponentState.Disabled);
					break;
			}

			base.OnInitStartedAnim(typeAnim, data);
		}

		protected override void OnCompleteAnim(int typeAnim, object data)
		{
			base.OnCompleteAnim(typeAnim, data);
			var animType = ConvertType<AnimSubTypeDefault>(typeAnim);
			switch (animType)
			{
				case AnimSubTypeDefault.finalAnimation:
					// Pooled after the base completion handler has run, then counted as collected.
					Singleton<GameObjectPool>.Instance.ReturnToPool(this);

					Singleton<GameEventManager>.Instance.ReportBirdCollected();
					break;
			}
		}
	}
}
