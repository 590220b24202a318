using AppEngine.SceneInitializer;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Initializer;
using CalveVel.Controller;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.Controller.Map
{
	/// <summary>
	/// Map scene start-up. The loading screen stays up until the refill-energy controller finishes
	/// initialising.
	/// </summary>
	public class MapInitializer : SceneInitializerBase
	{
		[SerializeField]
		RefillEnergyController _refillEnergyController;

		private IInitializeManager _initManager;

		public MapInitializer()
		{
		}

		public override void Init()
		{
			// Show and Hide use the same ("MapInitializer", "Init") pair to match the loading
			// screen.
			// The map is played in the normal mode, also after the bonus location set its own.
			BubbleBirds5.Settings.GameplaySettings.Game.GameMode = BubbleBirds5.Settings.GameMode.normal;
			_initManager = new Initializer.Initializer("MapInitializer");
			PermanentSingleton<LoadingController>.Instance.Show("MapInitializer", "Init", true);
			_initManager.AddInitItem(_refillEnergyController);
			_initManager.StartInit(OnEndInit);
		}

		void OnDestroy() {
			_initManager.Destroy();
		}

		void OnEndInit(){
			PermanentSingleton<LoadingController>.Instance.Hide("MapInitializer", "Init");
		}
	}
}
