/*
 * Provides the two panel variants of the extra-moves popup: a normal panel with a buy button and
 * an optional ads button, and an offer panel that adds a bonus reward to the purchase. Each
 * variant turns its button clicks into events and reports them through the events manager passed
 * to Init, so Init must run before any click is handled. SetState fills the labels from the price,
 * the move count and the optional reward.
 */
using BubbleBirds5.ABTest;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Events;
using I2.Loc;
using UnityEngine;


namespace BubbleBirds5.View.Game
{
	public abstract class ExtraBirdsStateBase : MonoBehaviour
	{
		[SerializeField] protected UIButton _buyButton;

		protected EventsManager<ExtraBirdsView.EventExtraBirds> _eventsManager;

		public UIButton BuyButton
		{
			get { return _buyButton; }
		}

		/// <summary>
		/// Each variant supplies its own close button, which SetActiveCloseBtn shows or hides.
		/// </summary>
		protected abstract UIButton CloseButton { get; }

		public void Init(EventsManager<ExtraBirdsView.EventExtraBirds> eventsManager)
		{
			_eventsManager = eventsManager;
		}

		public void SetActiveCloseBtn(bool val)
		{
			NGUITools.SetActive(CloseButton.gameObject, val);
		}

		public abstract void SetState(int cost, int numberMoves, BaseReward addReward, bool adsBtnActive);

		protected string GetMovesMsgFormat(int numberMoves, string keyLoc)
		{
			// The localized text itself is the format string, and the move count fills {0}.
			var localstr = ScriptLocalization.Get(keyLoc);
			return string.Format(localstr, numberMoves);
		}

		protected string GetMovesMsg(int numberMoves, string keyLoc)
		{
			// Puts the count before the localized text, e.g. +5 followed by the translation.
			var localstr = ScriptLocalization.Get(keyLoc);
			return string.Format("+{0} {1}", numberMoves, localstr);
		}
	}

	public class ExtraBirdsStateNormal : ExtraBirdsStateBase
	{
		[SerializeField] private UILabel _buyNumberMovesLabel;
		[SerializeField] private UILabel _buyPriceLabel;

		[SerializeField] private UIButton _adsBtn;
		[SerializeField] private UILabel _adsNumberMovesLabel;

		[SerializeField] private UIButton _closeButton;

		protected override UIButton CloseButton
		{
			get { return _closeButton; }
		}

		private void Awake()
		{
			_adsBtn.onClick.Add(new EventDelegate(OnAdsClick));

			_buyButton.onClick.Add(new EventDelegate(OnBuyClick));
			_closeButton.onClick.Add(new EventDelegate(OnCloseClick));
		}

		private void OnAdsClick()
		{
			_eventsManager.Report(this, new ExtraBirdsView.BirdsByAds());
		}

		private void OnBuyClick()
		{
			_eventsManager.Report(this, new ExtraBirdsView.BuyBirds());
		}

		private void OnCloseClick()
		{
			_eventsManager.Report(this, new ExtraBirdsView.CloseView());
		}

		/// <summary>
		/// The ads label counts moves from the A/B test parameters rather than numberMoves, and
		/// adsBtnActive decides whether the ads button is visible.
		/// </summary>
		public override void SetState(int cost, int numberMoves, BaseReward addReward, bool adsBtnActive)
		{
			_buyNumberMovesLabel.text = GetMovesMsgFormat(numberMoves,"Boost/ExtraMoves_name");
			_buyPriceLabel.text = cost.ToString();
			_adsNumberMovesLabel.text = GetMovesMsg(ABTestController.Parametres.NumberExtraBirdsForAds, "Common/FreeMoves");
			NGUITools.SetActive(_adsBtn.gameObject, adsBtnActive);
		}
	}

	public class ExtraBirdsStateOffer : ExtraBirdsStateBase
	{
		[SerializeField] private UILabel _buyNumberMovesLabel;
		[SerializeField] private UILabel _buyPriceLabel;
		[SerializeField] private UIButton _closeButton;

		[SerializeField] private BaseRewardView _addReward;

		protected override UIButton CloseButton
		{
			get { return _closeButton; }
		}

		private void Awake()
		{
			_buyButton.onClick.Add(new EventDelegate(OnBuyClick));
			_closeButton.onClick.Add(new EventDelegate(OnCloseClick));
		}

		private void OnBuyClick()
		{
			_eventsManager.Report(this, new ExtraBirdsView.BuyBirds());
		}

		private void OnCloseClick()
		{
			_eventsManager.Report(this, new ExtraBirdsView.CloseView());
		}

		/// <summary>
		/// This variant has no ads button, so it sets only the price, the moves and the bonus
		/// reward.
		/// </summary>
		public override void SetState(int cost, int numberMoves, BaseReward addReward, bool adsBtnActive)
		{
			_buyNumberMovesLabel.text = GetMovesMsgFormat(numberMoves, "Boost/ExtraMoves_name");
			_buyPriceLabel.text = cost.ToString();
			_addReward.SetReward(addReward);
		}
	}
}
