/*
 * Drives the location card screen: it builds one CardLocationView per LocationStaticData entry and
 * centers the scroll view on the card for the map's current level or the player's progress. It
 * turns card clicks, the play button and close into navigation back to the map. A card becomes
 * Selected only when UICenterOnChild finishes centering on it, and loading requires a Selected,
 * non-Closed card, so clicking a card that is not yet Selected scrolls to it without loading.
 * Loading goes through static methods: CheckContent either exits to the map at once or downloads
 * the content pack first, retrying through an error dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using BubbleBirds5.Logger;
using BubbleBirds5.Model;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.Settings;
using BubbleBirds5.Space;
using BubbleBirds5.View.Helpers;
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;
using Assets.Scripts.CardsScreen.View;
using Assets.Scripts.CalveVel.Download;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Download;
using CalveVel.Download.Model;
using CalveVel.Helpers.Singleton;
using CalveVel.View;
using Melteria.Logger.Logic;
using DownloadController = CalveVel.Download.ContentController;

namespace Assets.Scripts.CardsScreen.Controller
{
	public class LocationManager : MonoBehaviour
	{
		/// <summary>
		/// Resources path of the card prefab; LoadCardsPrefab gets null if no GameObject is stored
		/// there.
		/// </summary>
		private const string CARDS_PREFAB_PATH = "CardLocation/CardLocationPrefab";

		[SerializeField]
		private UIGrid _cardsContainer;
		[SerializeField]
		private UICenterOnChild _centerOnChild;
		[SerializeField]
		private UIScrollView _scrollView;
		[SerializeField]
		private CardsLocationScreenView _screenView;
		[SerializeField]
		private SpacePlanetController _spacePlanetController;

		/// <summary>
		/// Raised on every card click before the load attempt, whether or not the clicked card can
		/// be loaded.
		/// </summary>
		public event Action<CardLocationView> OnCardLocationClickEvent;

		/// <summary>
		/// Cards in the same order as LocationDataBase.LocationsDatas, filled once by CreateCards;
		/// every card lookup below searches this list.
		/// </summary>
		private readonly List<CardLocationView> _cardLocationList = new List<CardLocationView>();

		private GameObject _cardsPrefab;
		private List<LocationStaticData> _locationDatas;
		/// <summary>
		/// Card last reported by OnCenter; it gets the Selected state when centering finishes and
		/// loses it when a drag starts.
		/// </summary>
		private CardLocationView _selectedCardLocationView;
		/// <summary>
		/// Static so the value is still there when ExitToMap runs later from the PackLoaded
		/// callback; set by CheckContent and cleared by ExitToMap.
		/// </summary>
		private static bool _reload = false;
		/// <summary>
		/// Set in Awake; the static content methods pass it as the log context.
		/// </summary>
		private static global::Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;

		#region Statics

		/// <summary>
		/// Records whether the exit should reload or go back, then exits to the map at once when
		/// the content controller reports this ID's content as present, otherwise starts a download
		/// whose callback exits later.
		/// </summary>
		public static void CheckContent(int locationID, bool reload = false)
		{
			_reload = reload;
			if (!PermanentSingleton<DownloadController>.Instance.CheckContent(locationID)) //load
				LoadContent(locationID);
			else
				ExitToMap(locationID);
		}

		/// <summary>
		/// One prefs key per location, for example location 3 gives location_3_passed_key.
		/// </summary>
		private const string LOCATION_PASSED_FORMAT_KEY = "location_{0}_passed_key";

		/// <summary>
		/// Flag that stops UpdatePreviousLocationPassed from marking locations a second time.
		/// </summary>
		private const string LOCATION_PASSED_UPDATED_KEY = "location_passed_updated_key";

		/// <summary>
		/// Marks the locations below the player's current one as passed, once: with the last level
		/// in location 4 it saves keys for 3 and 2, then sets the updated flag. Location 1 is never
		/// marked here, and when the current location is 1 or less the flag stays unset, so the
		/// next call checks again. Does nothing without a ProfileController.
		/// </summary>
		public static void UpdatePreviousLocationPassed()
		{
			if (!PermanentSingleton<ProfileController>.Exist)
				return;

			var alreadyUpdated = ObscuredPrefs.GetBool(LOCATION_PASSED_UPDATED_KEY);

			if (alreadyUpdated)
				return;

			var currentLevelNumber = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber;
			var currLocationStaticData = LocationDataBase.Instance.GetLocationStaticDataByLevel(currentLevelNumber);

			if (currLocationStaticData.LocationID <= 1)
				return;

			for (var i = currLocationStaticData.LocationID - 1; i > 1 ; i--)
			{
				SaveLocationPassed(i);
			}

			ObscuredPrefs.SetBool(LOCATION_PASSED_UPDATED_KEY, true);
		}

		/// <summary>
		/// Stores the passed flag in ObscuredPrefs; calling it again for the same ID just writes
		/// true again.
		/// </summary>
		public static void SaveLocationPassed(int locationID)
		{
			var locationKey = string.Format(LOCATION_PASSED_FORMAT_KEY, locationID);
			ObscuredPrefs.SetBool(locationKey, true);
		}

		/// <summary>
		/// False for any location whose key was never saved.
		/// </summary>
		public static bool CheckLocationPassed(int locationID)
		{
			var locationKey = string.Format(LOCATION_PASSED_FORMAT_KEY , locationID);
			var result = ObscuredPrefs.GetBool(locationKey, false);
			return result;
		}

		#endregion

		#region Mono methods

		/// <summary>
		/// Caches the shared logger in the static field so the static content methods can pass it
		/// as context.
		/// </summary>
		private void Awake()
		{
			_logger = PermanentSingleton<LoggerController>.Instance.Logger;
		}
		
		/// <summary>
		/// Order matters: the data list must be cached before CreateCards indexes it, and the cards
		/// must exist before CenterOnNecessaryElement searches _cardLocationList. The theme music
		/// waits for the OnLoadAllMaterial event.
		/// </summary>
		private void Start()
		{
			PermanentSingleton<ADController>.Instance.HideBanner();

			_locationDatas = LocationDataBase.Instance.LocationsDatas;
			int cardsCount = _locationDatas.Count;

			_cardsPrefab = LoadCardsPrefab();

			CreateCards(cardsCount);
			Subscribe();
			
			CenterOnNecessaryElement();
			
			if(PermanentSingleton<UIEventManager>.Exist)
				PermanentSingleton<UIEventManager>.Instance.AddAction(UIEventManager.ActionId.KeyUp, InstanceOnKeyUp);

			GEvents.AddListener<GE_Common.OnLoadAllMaterial>(OnLoadBundle);
		}
		
		/// <summary>
		/// One-shot: removes itself so the theme is requested once, then asks AudioLoader for the
		/// Space clip and plays it from the callback.
		/// </summary>
		private void OnLoadBundle(GE_Common.OnLoadAllMaterial e)
		{
			GEvents.RemoveListener<GE_Common.OnLoadAllMaterial>(OnLoadBundle);
			Singleton<AudioLoader>.Instance.GetClip("Space", PlayTheme, false);
		}

		private void PlayTheme(AudioClip clip)
		{
			PermanentSingleton<AudioManager>.Instance.PlayMusic(clip);
		}

		/// <summary>
		/// With a MapController and a current level above 0, it centers on the card whose inclusive
		/// level range holds that level (level 25 in a 21 to 40 location picks that card). At level
		/// 0 or below it uses the CurrentProgress card, or the last card when none is in progress.
		/// Without a MapController it always uses the CurrentProgress card.
		/// </summary>
		private void CenterOnNecessaryElement()
		{
			if (PermanentSingleton<MapController>.Exist)
			{
				var levelNumber = PermanentSingleton<MapController>.Instance.CurrentLevelNumber;
				if (levelNumber > 0)
				{
					var cardLocationView = GetCardLocationViewByLevelNumber(levelNumber);
					CenterOnElement(cardLocationView.transform);
				}
				else if (GetCurrentLocationProgress() == null)
				{
					CenterOnLastElement();
				}
				else
				{
					CenterOnCurrentProgressElement();
				}
			}
			else
			{
				CenterOnCurrentProgressElement();
			}
		}

		private void CenterOnLastElement()
		{
			var lastLocationView = _cardLocationList.Last();

			CenterOnElement(lastLocationView.transform);
		}

		private void CenterOnCurrentProgressElement()
		{
			CardLocationView cardLocationView = GetCurrentLocationProgress();

			CenterOnElement(cardLocationView.transform);
		}

		/// <summary>
		/// Only configures UICenterOnChild with the fast spring and a default target; the card
		/// becomes selected when its onCenter and onFinished callbacks fire.
		/// </summary>
		private void CenterOnElement(Transform element)
		{
			_centerOnChild.SetUseFastSpringStrength();

			_centerOnChild.SetDefaultTarget(element.transform);
		}

		/// <summary>
		/// First card whose location is in the CurrentProgress state, or null when there is none.
		/// </summary>
		private CardLocationView GetCurrentLocationProgress()
		{
			var currentLocationView = _cardLocationList.Find((cardLocation) =>
			{
				return cardLocation.Location.CurrentState == LocationState.CurrentProgress;
			});

			return currentLocationView;
		}

		/// <summary>
		/// Removes the handlers added in Start so the shared UIEventManager and the card views stop
		/// calling into this destroyed screen.
		/// </summary>
		private void OnDestroy()
		{
			Unsubscribe();
			if(PermanentSingleton<UIEventManager>.Exist)
				PermanentSingleton<UIEventManager>.Instance.RemoveAction(UIEventManager.ActionId.KeyUp, InstanceOnKeyUp);
		}

		#endregion

		#region Subscription

		/// <summary>
		/// Card click handlers are attached per card in CreateCards, not here.
		/// </summary>
		private void Subscribe()
		{
			_centerOnChild.onFinished += OnCenterFinishedHandler;
			_centerOnChild.onCenter += OnCenter;
			_scrollView.onDragStarted += OnStartDrag;

			_screenView.OnPlayButtonClickEvent += OnPlayButtonClickHandler;
			_screenView.OnCloseButtonClickEvent += OnCloseButtonClickHandler;
		}

		/// <summary>
		/// Behaviour depends on the map's current level. Above 0, the map gets that card's location
		/// data and the screen navigates back. At exactly 0, it targets the CurrentProgress card or
		/// the last card, tries to load it and returns without navigating back, so nothing else
		/// happens unless that card is Selected and not Closed. Below 0, it navigates back without
		/// touching the map data.
		/// </summary>
		private void OnCloseButtonClickHandler()
		{
			var levelNumber = PermanentSingleton<MapController>.Instance.CurrentLevelNumber;
			if (levelNumber > 0)
			{
				var cardLocationView = GetCardLocationViewByLevelNumber(levelNumber);
				SetMapControllerLocationData(cardLocationView);
			}
			else if (levelNumber == 0)
			{
				var passedLocationView = GetCurrentLocationProgress();
				if (passedLocationView == null)
				{
					passedLocationView = _cardLocationList.Last();
				}
				SetMapControllerLocationData(passedLocationView);
				LoadSelectedLocation(passedLocationView);
				return;
			}

			PermanentSingleton<LoadingController>.Instance.Show("LocationManager", "OnCloseButtonClickHandler", true);
			PermanentSingleton<ADController>.Instance.ShowBanner();
			PermanentSingleton<NavigationManager>.Instance.Back();
			PermanentSingleton<LoadingController>.Instance.Hide("LocationManager", "OnCloseButtonClickHandler");
		}

		/// <summary>
		/// Also detaches the click handler that CreateCards added to each card.
		/// </summary>
		private void Unsubscribe()
		{
			_scrollView.onDragStarted -= OnStartDrag;

			_centerOnChild.onFinished -= OnCenterFinishedHandler;
			_centerOnChild.onCenter -= OnCenter;

			_screenView.OnPlayButtonClickEvent -= OnPlayButtonClickHandler;

			foreach (var cardLocationView in _cardLocationList)
			{
				cardLocationView.OnCardLocationClickEvent -= OnCardLocationClickedHandler;
			}
		}

		/// <summary>
		/// Maps the play button's model back to its card, then applies the same Selected and Closed
		/// checks as a click.
		/// </summary>
		private void OnPlayButtonClickHandler(ILocationModel locationModel)
		{
			var cardLocationView = GetCardLocationViewByLocationModel(locationModel);

			LoadSelectedLocation(cardLocationView);
		}

		/// <summary>
		/// Ignores repeated reports for the object that is already selected; otherwise looks up the
		/// card by GameObject and shows its data in the screen view.
		/// </summary>
		private void OnCenter(GameObject centeredObject)
		{
			if (_selectedCardLocationView != null && _selectedCardLocationView.gameObject.Equals(centeredObject))
				return;

			_selectedCardLocationView = GetCardLocationViewByGameObject(centeredObject);
			_screenView.SetLocationData(_selectedCardLocationView.Location);
		}

		/// <summary>
		/// The Selected state is applied only once the spring settles, and that state is what
		/// LoadSelectedLocation checks.
		/// </summary>
		private void OnCenterFinishedHandler()
		{
			SetSelectedState(_selectedCardLocationView);
		}

		/// <summary>
		/// Clearing the Selected state while dragging means a click during scrolling does not load
		/// the location.
		/// </summary>
		private void OnStartDrag()
		{
			if (_selectedCardLocationView != null)
			{
				_selectedCardLocationView.SetCardLocationState(CardLocationView.CardLocationState.None);
			}
		}

		/// <summary>
		/// Exactly one card ends up Selected; every other card is reset to None.
		/// </summary>
		private void SetSelectedState(CardLocationView cardLocationView)
		{
			cardLocationView.SetCardLocationState(CardLocationView.CardLocationState.Selected);

			foreach (CardLocationView cardView in _cardLocationList)
			{
				if(cardLocationView.Equals(cardView))
					continue;

				cardView.SetCardLocationState(CardLocationView.CardLocationState.None);
			}
		}

		#endregion

		#region UI

		private GameObject LoadCardsPrefab()
		{
			var cardPrefab = Resources.Load(CARDS_PREFAB_PATH) as GameObject;

			return cardPrefab;
		}
		
		/// <summary>
		/// Shows the loading overlay and hands the hide callback only to the last card (index
		/// cardsCount - 1), so the overlay stays until that card's Initialize completes. Each card
		/// is named after its location's NameOriginal and appended in data order, then the grid is
		/// laid out once at the end.
		/// </summary>
		private void CreateCards(int cardsCount)
		{
			PermanentSingleton<LoadingController>.Instance.Show("LocationManager", "CreateCards", true);
			for (int i = 0; i < cardsCount; i++)
			{
				var locationModel = LocationFactory.CreateLocationModel(_locationDatas[i]);

				var cardGameObject = Instantiate(_cardsPrefab, _cardsContainer.transform);
				cardGameObject.name = _locationDatas[i].NameOriginal;

				var cardLocationView = cardGameObject.GetComponent<CardLocationView>();
				Action onCompleteLoad = null;
				if (i == cardsCount - 1)
					onCompleteLoad = OnCompleteLoadCards;
				cardLocationView.Initialize(locationModel, onCompleteLoad);
				cardLocationView.OnCardLocationClickEvent += OnCardLocationClickedHandler;
				

				_cardLocationList.Add(cardLocationView);
			}

			_cardsContainer.Reposition();
		}

		private void OnCompleteLoadCards()
		{
			PermanentSingleton<LoadingController>.Instance.Hide("LocationManager", "CreateCards");
		}

		/// <summary>
		/// Starts a spring toward the item; selection follows through OnCenter and onFinished.
		/// </summary>
		private void CenterOnTheItem(GameObject item)
		{
			_centerOnChild.CenterOn(item.transform);
		}

		/// <summary>
		/// A click on a card other than the selected one starts centering on it. The load attempt
		/// that follows passes only when the clicked card is already Selected, so a first click
		/// scrolls and a later click on the centered card loads.
		/// </summary>
		private void OnCardLocationClickedHandler(CardLocationView cardLocationView)
		{
			if (_selectedCardLocationView != cardLocationView)
			{
				CenterOnTheItem(cardLocationView.gameObject);
			}

			if (OnCardLocationClickEvent != null)
				OnCardLocationClickEvent(cardLocationView);

			LoadSelectedLocation(cardLocationView);
		}

		/// <summary>
		/// Loads only a card that is Selected and whose location is not Closed. It passes
		/// LocationID - 1 as the content ID, so location 3 asks for content 2, which ExitToMap
		/// later stores as CurrentPlanetId. Exceptions are logged and not rethrown.
		/// </summary>
		private void LoadSelectedLocation(CardLocationView cardLocationView)
		{
			bool isSelectedCardClosed = cardLocationView.Location.CurrentState == LocationState.Closed;
			bool isSameCard = cardLocationView.State == CardLocationView.CardLocationState.Selected;

			if (isSelectedCardClosed || !isSameCard)
				return;

			try
			{
				SetMapControllerLocationData(cardLocationView);

				_logger.LogFormat("#LocationManager", this, "LoadSelectedLocation: {0}", cardLocationView.Location.StaticData.SoundTrack);

				CheckContent(cardLocationView.Location.StaticData.LocationID - 1);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// A Passed location sends its LevelIndexEnd to the map as the selected data; any other
		/// state resets the map to its default data. Does nothing without a MapController.
		/// </summary>
		private void SetMapControllerLocationData(CardLocationView cardLocationView)
		{
			if(!PermanentSingleton<MapController>.Exist)
				return;

			var mapController = PermanentSingleton<MapController>.Instance;

			if (cardLocationView.Location.CurrentState == LocationState.Passed)
			{
				mapController.SetSelectedLocationData(cardLocationView.Location.StaticData.LevelIndexEnd);
			}
			else
			{
				mapController.SetDefaultLocationData();
			}
		}

		/// <summary>
		/// Returns null when no card has this GameObject.
		/// </summary>
		private CardLocationView GetCardLocationViewByGameObject(GameObject gameObject)
		{
			var cardLocationView = _cardLocationList.Find(locationModel => locationModel.gameObject.Equals(gameObject));

			return cardLocationView;
		}

		/// <summary>
		/// The level range is inclusive at both ends; returns null when no card's range holds the
		/// level.
		/// </summary>
		private CardLocationView GetCardLocationViewByLevelNumber(int levelNumber)
		{
			var cardLocationView = _cardLocationList.Find(locationView => levelNumber >= locationView.Location.StaticData.LevelIndexStart && levelNumber <= locationView.Location.StaticData.LevelIndexEnd);

			return cardLocationView;
		}

		/// <summary>
		/// Returns null when no card's location equals the model.
		/// </summary>
		private CardLocationView GetCardLocationViewByLocationModel(ILocationModel locationModel)
		{
			var cardLocationView = _cardLocationList.Find(location => location.Location.Equals(locationModel));

			return cardLocationView;
		}

		#endregion

		/// <summary>
		/// Escape acts as the close button; other keys are ignored.
		/// </summary>
		private void InstanceOnKeyUp(KeyCode keyCode)
		{
			if (keyCode != KeyCode.Escape) return;

			OnCloseButtonClickHandler();
		}

		/// <summary>
		/// Passes the location ID both as the request and as the callback argument, so PackLoaded
		/// and the retry dialog can recover it.
		/// </summary>
		private static void LoadContent(int locationID)
		{
			PermanentSingleton<LoggerController>.Instance.Logger.LogFormat("#LocationManager", _logger, "LoadContent planet: {0}", locationID);
			PermanentSingleton<ContentController>.Instance.ForseGetContent(locationID, PackLoaded, locationID);
		}

		/// <summary>
		/// The argument is unboxed back to int, falling back to 0 when it is not one. Ok with a
		/// non-null argument exits to the map. NoSpace, SaveError and every other outcome show an
		/// error box whose Ok button retries the same download through MsgDialogComplete.
		/// </summary>
		private static void PackLoaded(IContentProcessResult successLoadContent, object arg)
		{
			int locationID = (arg as int?) ?? 0;
			PermanentSingleton<LoggerController>.Instance.Logger.LogFormat("#LocationManager", _logger, "PackLoaded planet: {0} isSuccess: {1}", locationID, successLoadContent);

			if (successLoadContent.State == ProcessResultState.Ok && arg != null)
				ExitToMap(locationID);
			else if (successLoadContent.State == ProcessResultState.NoSpace)
			{
				var message = string.Format(string.Format(GameplaySettings.Messages.MsgUnableUnpackContent, successLoadContent.Description), successLoadContent.Description);
				MessageBox.Show(message, MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.Ok, MsgDialogComplete, arg, MessageBox.ErrorPopupType.UnpackError);
			}
			else if (successLoadContent.State == ProcessResultState.SaveError)
			{
				var message = string.Format(GameplaySettings.Messages.MsgUnableSaveFile, successLoadContent.Description);
				MessageBox.Show(message, MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.Ok, MsgDialogComplete, arg, MessageBox.ErrorPopupType.FileSaveError);
			}
			else //IContentProcessResult.ProcessResult.DownloadError
			{
				var message = ScriptLocalization.Get(GameplaySettings.Messages.MsgUnableDownloadContent);
				MessageBox.Show(message, MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.Ok, MsgDialogComplete, arg, MessageBox.ErrorPopupType.ContentDownloadError);
			}
		}

		/// <summary>
		/// Only the Ok result retries the download for the same ID; any other result does nothing.
		/// </summary>
		private static void MsgDialogComplete(MessageBox.DialogResult dialogResult, object arg)
		{
			if (dialogResult == MessageBox.DialogResult.Ok)
			{
				int locationID = (arg as int?) ?? 0;
				LoadContent(locationID);
			}
		}

		/// <summary>
		/// Shows the overlay, shows the banner that Start hid, records the planet ID, then reloads
		/// or goes back as CheckContent requested. _reload is reset afterwards so later exits go
		/// back by default.
		/// </summary>
		private static void ExitToMap(int planetId)
		{
			PermanentSingleton<LoadingController>.Instance.Show("LocationManager", "ExitToMap", true);
			PermanentSingleton<ADController>.Instance.ShowBanner();
			Profile.CurrentPlanetId = planetId;
			if (_reload)
				PermanentSingleton<NavigationManager>.Instance.Reload();
			else
				PermanentSingleton<NavigationManager>.Instance.Back();

			_reload = false;
			PermanentSingleton<LoadingController>.Instance.Hide("LocationManager", "ExitToMap");
		}
	}
}
