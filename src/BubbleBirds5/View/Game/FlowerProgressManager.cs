/*
 * Turns matched bonus flowers into a flying effect from the flower's board position to the counter
 * icon, and adds one to the counter when the flight completes. The listener is registered on
 * enable and removed on disable.
 */
using System.Collections;
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_BonusLocation;
using BubbleBirds5.View.Game.Controls;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.View.Game
{
	public class FlowerProgressManager : MonoBehaviour
	{
		[SerializeField] private FlowersControl _flowersControl;
		private void OnEnable()
		{
			GEvents.AddListener<BonusResourceMatchAnimStart>(OnFlowerMatched);
		}

		private void OnDisable()
		{
			GEvents.RemoveListener<BonusResourceMatchAnimStart>(OnFlowerMatched);
		}

		private void OnFlowerMatched(BonusResourceMatchAnimStart data)
		{
			if (data.Flower == null) 
				return;
			
			// Events whose element is not a GameElementFlower are ignored.
			GameElementFlower flower = data.Flower as GameElementFlower;
			if(flower != null)
				StartFlight(flower);
		}

		private void StartFlight(GameElementFlower flower)
		{
			Vector3 origin = flower.transform.position;
			AnimFlyingData data = new AnimFlyingData();
			data.Target = _flowersControl.Icon;
			data.IsCanvasTarget = true;
			// The flight settings carry a 1.3 second delay and the flower's colour.
			data.Delay = 1.3f;
			data.Color = flower.Color;
			data.StartPoint = origin;
			data.GameBoardStartPoint = flower.Center;
			
			// The settings travel to the effect inside a hashtable under the key "flyingAnimData".
			Hashtable animData = new Hashtable {{"flyingAnimData", data}};

			GameElementEffects.Instance.PlayEffect(AnimationType.Flower, origin, OnCompleteFlight,animData);
		}

		private void OnCompleteFlight()
		{
			// One flower is counted per completed flight, so the counter rises only after the
			// animation lands.
			_flowersControl.AddFlower();
		}
	}
}
