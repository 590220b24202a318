using UnityEngine;
using BubbleBirds5.Model.Level;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller.IO;
using BubbleBirds5.Controller.Cell; 
using CalveVel.Builder;
using BubbleBirds5.Controller.Cell.Addon;
using CalveVel.Model.GameFields.Cells;
using CalveVel.Model.GameFields;
using BubbleBirds5.Controller.Game.Logic.PowerUps;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Controller.Game.Logic;
using BubbleBirds5.Controller.Game.Logic.Conditions;
using CalveVel.Managers.AudioSystem;
using BubbleBirds5.Controller.Game.Logic.GameEvent;
using CalveVel.Managers.CameraSystem;
using BubbleBirds5.Controller.Session;

namespace BubbleBirds5.Controller
{
	/// <summary>
	/// Holds no state and does nothing yet.
	/// </summary>
	public class ProgressManager {
		public ProgressManager() {
		}
	}
}
