/*
 * Common global event payloads for network state, loading, the main panel, scene loading, bundle
 * materials, sharing, notifications, application activity, window state and progress. Events are
 * plain data classes, and listeners subscribe by event type, as the tutorial code does with
 * ChangeStateWindow.
 */
using BubbleBirds5.Controller.Shop;

namespace BubbleBirds5.GlobalEvents
{ 
	public partial class GE_Common
	{		
		public sealed class NetworkStateChange : GlobalEvent
		{
			public bool isNetworkAvaliable;
		}	

		public sealed class ChangeShowLoading : GlobalEvent
		{
			public bool isShow = true;
		}

		public sealed class ChangeShowMainPanel : GlobalEvent
		{
			public bool isShow = true;
		}

		public sealed class ChangeActiveBtnMainPanel : GlobalEvent
		{
			public bool isActive = true;
		}

		public sealed class OnLoadAllMaterial : GlobalEvent
		{
		}

		public sealed class UpdateUIShop : GlobalEvent
		{
		}

		public sealed partial class Notification : GlobalEvent
		{
			/// <summary>
			/// Shared by all Notification instances; each constructor increments it, so the first
			/// notification gets ID 1, the next gets 2, and so on.
			/// </summary>
			static int curIdNotification;
			int _curID;
			public string title = string.Empty;
			public string desription = string.Empty;
			public UnityEngine.Texture icon;
			public int orderSort;
			public BaseReward reward;
			public System.Action onClick;

			public Notification()
			{
				++curIdNotification;
				_curID = curIdNotification;
			}

			public int ID
			{
				get
				{
					return _curID;
				}
			}
		}

		public sealed class SceneLoadStart : GlobalEvent
		{
			public string nameLevel = string.Empty;
		}	

		public sealed class SceneLoadComplete : GlobalEvent
		{
			public CalveVel.Application.TypeScenes typeScene;
			public string nameScene = string.Empty;
		}

		public sealed class ClearBundleMaterial:GlobalEvent
		{
			public System.Action onComplete;
		}	

		public sealed class RecoveryBundleMaterial:GlobalEvent
		{
			public System.Action onComplete;
		}

		public sealed class Share : GlobalEvent
		{
			public string IdShare = string.Empty;
			public string IdPicture = string.Empty;
			public string UrlPicture = string.Empty;
			public string Title;
			public string Description;
			public System.Action<bool, string> onShare;
		}

		public sealed class RegisterNewNotification : GlobalEvent
		{
		}

		public sealed class CancelNotification : GlobalEvent
		{
			/// <summary>
			/// Set to -1 when not specified, a value no Notification constructor assigns because
			/// IDs count up from 1.
			/// </summary>
			public int idNotification = -1;
		}
		
		public sealed class ConnectToFacebook : GlobalEvent
		{
		}

		public sealed class SendLivesToFriends : GlobalEvent
		{
			public int number = 1;
		}	

		public sealed class UpdateUserProfile : GlobalEvent
		{			
		}

		public sealed class UpdateServerTime : GlobalEvent
		{
			public System.DateTime serverDateTime;
		}

		public sealed class ChangeActiveApplication : GlobalEvent
		{
			public bool isActive = true;
		}

		public sealed class ChangeStateWindow : GlobalEvent
		{
			/// <summary>
			/// TutorialBuyAddBird compares typeWindow with typeof(ExtraBirdsView) and state with
			/// AfterShow to detect when that view has opened.
			/// </summary>
			public System.Type typeWindow;
			public CalveVel.View.Popups.StateWindow state;
		}

		public sealed class UpdateProgressBar : GlobalEvent
		{
			public float Progress;
		}
	}
}
