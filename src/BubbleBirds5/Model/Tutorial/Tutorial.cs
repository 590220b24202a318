/*
 * Defines the default tutorial sequence as strips, each pairing a tutorial key with a level label.
 * The order in which they are added is their order in _strips. Three are power-up strips that also
 * carry a PowerUpType.
 */
using BubbleBirds5.Model.PowerUps;
using UnityEngine;
using CalveVel.Tutorial;
using CalveVel.View.Popups;

namespace BubbleBirds5.Model.Tutorial
{
	public class Tutorial : CalveVel.Tutorial.Tutorial<Tutorial>
	{
		/// <summary>
		/// Only appends to _strips. Nothing here clears the list first.
		/// </summary>
		public override void SetDefault()
		{
			ITutorialStrip strip = null;

			strip = new TutorialStrip("level match", "Level 1");
			_strips.Add(strip);

			strip = new TutorialStrip("level birdcage", "Level 2");
			_strips.Add(strip);


			strip = new TutorialStrip("level animals", "Level 3");
			_strips.Add(strip);

			// Levels 4 to 6 each introduce one power-up: Rainbow, Bomb and Fire.
			strip = new PowerUpTutorialStrip("powerup rainbow", "Level 4", PowerUpType.Rainbow);
			_strips.Add(strip);

			strip = new PowerUpTutorialStrip("powerUp bomb", "Level 5", PowerUpType.Bomb);
			_strips.Add(strip);

			strip = new PowerUpTutorialStrip("powerUp fire", "Level 6", PowerUpType.Fire);
			_strips.Add(strip);

			// Levels 7 to 10 have no strip. From here on, strips are spread out from level 11 to
			// level 201.
			strip = new TutorialStrip("level nest", "Level 11");
			_strips.Add(strip);

			strip = new TutorialStrip("object electric bird", "Level 15");
			_strips.Add(strip);

			strip = new TutorialStrip("level boss", "Level 20");
			_strips.Add(strip);

			strip = new TutorialStrip("objectclouds", "Level 21");
			_strips.Add(strip);

			strip = new TutorialStrip("object metal bird", "Level 41");
			_strips.Add(strip);

			strip = new TutorialStrip("object frozen bird", "Level 61");
			_strips.Add(strip);

			strip = new TutorialStrip("object zombie bird", "Level 81");
			_strips.Add(strip);

			strip = new TutorialStrip("object tornado", "Level 101");
			_strips.Add(strip);

			strip = new TutorialStrip("object medic bird", "Level 121");
			_strips.Add(strip);


			strip = new TutorialStrip("SpikeTutorial", "Level 141");
			_strips.Add(strip);

			strip = new TutorialStrip("ChainTutorial", "Level 161");
			_strips.Add(strip);

			strip = new TutorialStrip("Sarcophag", "Level 201");
			_strips.Add(strip);
		}

	}


}
