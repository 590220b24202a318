/*
 * Declares an empty class that holds no state and has no behavior.
 */
using UnityEngine;
using BubbleBirds5.Model.Level;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller.Game;

namespace BubbleBirds5.Controller
{
	public class ProgressManager {
		public ProgressManager() {
		}
	}
}
