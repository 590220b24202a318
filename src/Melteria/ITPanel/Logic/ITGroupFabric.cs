/*
 * Builds the tree of debug-panel entries that ITPanelController shows. CreateGroups creates a root
 * ITGroup and fills it with seven sub-groups, each built by its own private method. Those methods
 * add action items, value setters, read-only info lines backed by lambdas, and the nested groups
 * ForceActiveOffer and StartTutorial. The Map and Game groups pass a lambda that checks
 * NavigationManager's current scene type; the other groups are built without one. Labels and keys
 * are fixed strings, so adding a tool means adding an AddItem call here.
 */
using CalveVel.Application;
using CalveVel.Controller;
using ITPanel.Implimentation;
using ITPanel.Implimentation.Buttons;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.ABTest;
using BubbleBirds5.Controller;
using BubbleBirds5.Logger;
using BubbleBirds5.ServerConfig.Logic;
using BubbleBirds5.Offers.Logic;

namespace Melteria.ITPanel.Logic
{
	public class ITGroupFabric : IITGroupFabric
	{
		#region IITGroupFabric implementation

		/// <summary>
		/// The order of the AddItem calls is the order in which the sub-groups are added to the
		/// root.
		/// </summary>
		public ITGroup CreateGroups()
		{
			var result = new ITGroup("Панель для тестирвания");
			result.AddItem(Map());
			result.AddItem(Game());
			result.AddItem(Profile());
			result.AddItem(Offers());
			result.AddItem(Info());
			result.AddItem(Debug());
			result.AddItem(Quest());
			return result;
		}

		#endregion


		private ITGroup Map()
		{
			// The second argument is a lambda that is true only while the current scene type is
			// menu; Game passes the same check for the game scene.
			var result = new ITGroup("Карта", () => NavigationManager.Instance.CurrentTypeScene == TypeScenes.menu);
			result.AddItem(new ITShowDailyBonuse("Показать дейлик"));
			result.AddItem(new ITNextDayDailyBonuse("Следующий день дейлика"));
			return result;
		}

		private ITGroup Game()
		{
			var result = new ITGroup("Игра", () => NavigationManager.Instance.CurrentTypeScene == TypeScenes.game);
			result.AddItem(new ITGameWin("Выиграть уровень"));
			result.AddItem(new ITShotReduceAll("Потратить все выстрелы"));
			// Four items share one label and differ only in the amount passed: minus one, minus
			// five, plus one and plus five.
			result.AddItem(new ITShotReduce("Кол. выстрелов", -1));
			result.AddItem(new ITShotReduce("Кол. выстрелов", -5));
			result.AddItem(new ITShotReduce("Кол. выстрелов", 1));
			result.AddItem(new ITShotReduce("Кол. выстрелов", 5));
			return result;
		}

		private ITGroup Offers()
		{
			var result = new ITGroup("Акции");
			result.AddItem(ForceActiveOffer());
			result.AddItem(new ITStopPackOffer("Остановить все оферы"));
			result.AddItem(new ITNextPackOffer("Запустить следующий по проигрышам", 60));
			return result;
		}

		private ITGroup ForceActiveOffer()
		{
			var result = new ITGroup("Принудительно запустить");
			// The BuyExtraMoves entries pass a single key. The StarterPack and PurchasePack
			// entries add a second, numbered key, so one pack name appears several times.
			result.AddItem(new ITStartPackOffer("Запустить", "BuyExtraMovesC"));
			result.AddItem(new ITStartPackOffer("Запустить", "BuyExtraMovesD"));
			result.AddItem(new ITStartPackOffer("Запустить", "StarterPack", "starterpack_01"));
			result.AddItem(new ITStartPackOffer("Запустить", "StarterPack", "starterpack_02"));
			result.AddItem(new ITStartPackOffer("Запустить", "StarterPack", "starterpack_03"));
			result.AddItem(new ITStartPackOffer("Запустить", "PurchasePack", "purchasePack_1"));
			result.AddItem(new ITStartPackOffer("Запустить", "PurchasePack", "purchasePack_2"));
			result.AddItem(new ITStartPackOffer("Запустить", "PurchasePack", "purchasePack_3"));
			result.AddItem(new ITStartPackOffer("Запустить", "PurchasePack", "purchasePack_4"));
			result.AddItem(new ITStartPackOffer("Запустить", "PurchasePack", "purchasePack_5"));
			result.AddItem(new ITStartPackOffer("Запустить", "PurchasePack", "purchasePack_6"));
			result.AddItem(new ITStartPackOffer("Запустить", "PurchasePack", "purchasePack_7"));
			return result;
		}

		private ITGroup Info()
		{
			var result = new ITGroup("Инфо");
			// Info entries pass lambdas that reach into singletons. The controllers are touched
			// only when a delegate is invoked, not while the tree is built.
			result.AddItem(new ITInfoTemplate("Платящий",() =>PermanentSingleton<ShopManager>.Instance.IsUserPayable));
			result.AddItem(new ITInfoTemplate("Потрачено в долларах", ()=> PermanentSingleton<ProfileController>.Instance.Current.ClientData.RealMoneySpent));
			result.AddItem(new ITInfoTemplate("Без рекламы", () => PermanentSingleton<PermanentController>.Instance.IsActive(PermanentType.NoAds)));
			result.AddItem(new ITInfoTemplate("Группа АБ теста", () => PermanentSingleton<ABTestController>.Instance.GroupFromConfig));
			result.AddItem(new ITInfoTemplate("Имя конфига", () => PermanentSingleton<LoggerController>.Instance.NameConfig));
			result.AddItem(new ITInfoTemplate("Последнее обн. конфига", () => PermanentSingleton<ConfigController>.Instance.ConfigManager.DateLastSynch));
			result.AddItem(StartedOffers());
			return result;
		}


		private ITGroup Debug()
		{
			var result = new ITGroup("Debug");
			result.AddItem(new ITHUDFPS("FPS"));
			result.AddItem(new ITSendLog("Отправить лог на сервер"));
			result.AddItem(new ITShowInterstitial("Показать Interstitial"));
			result.AddItem(new ITException("Воспроизвести ошибку"));
			return result;
		}

		private IITItem StartedOffers()
		{
			// Each active offer contributes its ID followed by a comma, so offers A and B read
			// "A,B,". No active offers gives empty text.
			return new ITInfoTemplate("Текущие офферы", () => {
				string str = string.Empty;
				foreach(IOffer of in PermanentSingleton<OffersController>.Instance.GetActiveOffers()){
					str += string.Format("{0},", of.ID);
				}
				return str;
			});
		} 

		private ITGroup Profile()
		{
			var result = new ITGroup("Профиль");
			result.AddItem(new ITCheckboxPayble("Платящий"));
			result.AddItem(new ITStopTimer("Остановить таймер Luckybox", "keyTimerBox"));
			result.AddItem(new ITStopTimer("Остановить таймер No ads", "StopAutoShowABTestNews"));
			// The same item type serves both restore and adjust: 5 goes with the restore label,
			// and +1 and -1 go with the change label.
			result.AddItem(new ITChangeEnergy("Восстановить все жизни ", 5));
			result.AddItem(new ITChangeEnergy("Изменить жизни на", 1));
			result.AddItem(new ITChangeEnergy("Изменить жизни на", -1));
			result.AddItem(new ITOpenLevel("Открыть уровни"));
			return result;
		}


		private ITGroup Quest()
		{
			var result = new ITGroup("Event(quest)");
			result.AddItem(new ITEventStart("Start event"));
			result.AddItem(new ITEventProgressUpdate("Event progress +10 birds"));
			result.AddItem(new ITEventTimeUpdate("Stop event in 30 sec"));
			result.AddItem(StartTutorial());
			return result;
		}

		private ITGroup StartTutorial()
		{
			var result = new ITGroup("Tutorials");
			result.AddItem(new ITStartTutorialSystem("Запустить туториал", "FirstEventQuestTutorial_1"));
			return result;
		}
	}
}
