/*
 * Holds the current and previous level data and the active application view as one persistent
 * singleton. The setters only store values, so setting Current leaves PreviousLevel unchanged.
 * CurrentViewType starts as MainMenu, the enum's default.
 */
using BubbleBirds5.Model.Level;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Controller
{
	public class SessionController : PermanentSingleton<SessionController>
	{
		private LevelFileData _previousLevel;
		private LevelFileData _currentLevel;

		public enum ApplicationViewType{
			MainMenu,
			Map,
			Game
		}

		public LevelFileData PreviousLevel {
			get {
				return _previousLevel;
			}
			set {
				_previousLevel = value;
			}
		}

		public LevelFileData Current {
			get {
				return _currentLevel;
			}
			set {
				_currentLevel = value;
			}
		}

		public ApplicationViewType  CurrentViewType {
			get;
			set;
		}
	}
}
