/*
 * Plays the collection-card reward sequence. A candy opens through a Spine animation and the
 * revealed card is shown. The collection panel then slides up, the card flies into its slot and
 * the panel slides back down, after which the completion callback receives the reward. Steps are
 * chained through callbacks: the candy's Spine completion runs _onRewardOpen, and DOTween tweens
 * targeted at this object drive the panel and the card. The flags _isShow, _isRewardOpened and
 * _isSkipEnable decide whether a tap skips to the end, and OnHide resets them and kills every
 * running tween.
 */
using System.Linq;
using BubbleBirds5.Collections.Logic;
using BubbleBirds5.Collections.Logic.Converter;
using BubbleBirds5.Collections.View;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Challenges.Reward
{
    public class UIApplyCollectionReward : UIApplyRewardBase
    {
        private const string CANDY_OPEN_ANIM = "Candy_Open";
        private const string CANDY_OPEN_EVENT = "OpenCandyFX";
        private const int CANDY_ANIM_TRACK = 0;

        [SerializeField] private float _openPanelPos;
        [SerializeField] private float _openPanelShiftedPos;
        [SerializeField] private float _closePanelPos;
        [SerializeField] private float _cardTargetScale;
        [SerializeField] private AnimationCurve _cardAnimPosCurve;
        [SerializeField] private AnimationCurve _cardAnimScaleCurve;
        [SerializeField] private UnityEngine.Animation _animation;
        [SerializeField] private SkeletonAnimation _candyAnimation;
        [SerializeField] private CollectionSkinSwitcher _skinSwitcher;
        [SerializeField] private Transform _defaultCardRoot;
        [SerializeField] private Transform _candyCardRoot;
        [SerializeField] private UIButton _areaBack;
        [SerializeField] private GameObject _closedReward;
        [SerializeField] private GameObject _openedReward;
        [SerializeField] private UISprite _cardIcon;
        [SerializeField] private UILabel _cardNumber;
        [SerializeField] private Transform _collectionsViewRoot;
        [SerializeField] private MiniCollectionView _collectionView;
        [SerializeField] private ParticleSystem _openCandyEffect;
        [SerializeField] private float _panelAnimTime = 0.7f;
        [SerializeField] private float _panelAnimDelay = 0.3f;
        [SerializeField] private float _cardAnimTime = 1.2f;
        [SerializeField] private float _cardAnimDelay = 0.2f;

        private System.Action _onRewardOpen;
        private System.Action<BaseReward> _onComplete;
        private BaseReward _reward;
        private CollectionItemType _itemType;
        private ICollectionsController _collections;
        private bool _isShow;
        private bool _isSkipEnable;
        private bool _isRewardOpened;
        private bool _isRewardOpening;
        private int _itemIndex;
        private int _itemCountBefore;
        private float _cardAnimDelta;
        private float _cardStartScale;
        private Vector3 _cardStartPos;
        private Vector3 _cardStartAngles;
        private Vector3 _cardTargetPos;

        public override bool IsSupportReward(BaseReward reward) =>
            CollectionConverter.IsCollectionItem(reward.type);

        public override void Play(GlobalEvents.GE_Rewards.ApplyRewardsUI dataEvent, BaseReward reward,
            System.Action<BaseReward> complete = null)
        {
            _onComplete = complete;
            _reward = reward;
            _onRewardOpen = null;
            _itemType = CollectionConverter.ToCollectionItemType(reward.type);
            _itemIndex = _collections.GetItemIndex(_itemType);
            // The item's count before this reward was applied; the rewarded slot shows it until
            // the card lands and the view is refreshed.
            _itemCountBefore = dataEvent.beforeApplyNumberReward[_reward.type];

            _cardIcon.gameObject.SetActive(false);
            // The card starts under the candy root and stays hidden until the candy opens.
            AttachCard(_candyCardRoot);
            InitCollectionsPanel();

            gameObject.SetActive(true);

            // The show animation plays only when the panel is not already shown; OnHide clears the
            // flag for the next reward.
            if (!_isShow)
            {
                _isShow = true;
                _animation.Play("ShowCollectionReward", PlayMode.StopAll);
            }

            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitchWithFade(
                AudioManager.ClipType.RewardOpenView, 1f, 4, -1);
            ShowReward();
        }

        public override void ForceHide()
        {
            OnHide();
        }

        private void Awake()
        {
            _areaBack.onClick.Add(new EventDelegate(OnClick));
            _collections = PermanentSingleton<CollectionsController>.Instance;
        }

        private void OnClick()
        {
            // Taps are ignored while the candy is still opening.
            if (!_isSkipEnable)
            {
                return;
            }

            // Once the card is revealed, a tap ends the show at once; OnHide then kills pending
            // tweens and cancels the delayed close.
            if (_isRewardOpened)
            {
                StopAllCoroutines();
                EndShow();
            }
        }

        private void OnEnable()
        {
            // Handlers are attached only when the Spine state exists, and detached in OnDisable so
            // that re-enabling does not attach them twice.
            if (_candyAnimation != null && _candyAnimation.state != null)
            {
                _candyAnimation.state.Complete += OnCandyAnimComplete;
                _candyAnimation.state.Event += OnCandyAnimEvent;
            }
        }

        private void OnDisable()
        {
            if (_candyAnimation != null && _candyAnimation.state != null)
            {
                _candyAnimation.state.Complete -= OnCandyAnimComplete;
                _candyAnimation.state.Event -= OnCandyAnimEvent;
            }
        }

        private void OnCandyAnimComplete(TrackEntry trackEntry)
        {
            // Only the end of the candy-open clip, and only while showing, advances the sequence;
            // other clips are ignored.
            if (_isShow && trackEntry.Animation.Name.Equals(CANDY_OPEN_ANIM))
            {
                _onRewardOpen?.Invoke();
            }
        }

        private void OnCandyAnimEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (trackEntry.Animation.Name.Equals(CANDY_OPEN_ANIM) && e.Data.Name.Equals(CANDY_OPEN_EVENT))
            {
                // The named event inside the open clip turns on the particle effect, and OnHide
                // turns it off again.
                _openCandyEffect.gameObject.SetActive(true);
            }
        }

        private void InitCollectionsPanel()
        {
            // Tweens from a previous reward are killed before the panel is reset to its closed Y.
            DOTween.Kill(this);

            Vector3 pos = _collectionsViewRoot.transform.localPosition;
            CollectionsType collectionType = _collections.GetCollectionType(_itemType);
            var collection = _collections.GetCollection(collectionType);
            _skinSwitcher.SetSkin(collectionType);
            _collectionsViewRoot.localPosition = new Vector3(pos.x, _closePanelPos, pos.z);
            _collectionView.Initialize(collection);

            for (int i = 0; i < collection.TotalItems; i++)
            {
                // Only the rewarded item shows its pre-reward count; every other item shows its
                // current state.
                if (collection.Items.ElementAt(i).Id == _itemType)
                {
                    _collectionView.ShowItemState(i, _itemCountBefore);
                }
                else
                {
                    _collectionView.UpdateItemState(i);
                }
            }
        }

        private void ShowReward()
        {
            NGUITools.SetActive(_closedReward, true);
            NGUITools.SetActive(_openedReward, false);
            StartAnim();
        }

        private void StartAnim()
        {
            // Skipping stays off until the candy has opened.
            _isSkipEnable = false;
            
            OpenReward(() =>
            {
                _isRewardOpened = true;
                _isSkipEnable = true;

                // Chain: the candy opens, the panel slides in and the card moves. After
                // _panelAnimDelay the panel closes and EndShow runs.
                ShowCollectionsPanel(() =>
                {
                    MoveCardToPanel(() =>
                    {
                        Invoke(nameof(CloseCollectionsPanel), _panelAnimDelay);
                    });
                });
            });
        }

        private void OpenReward(System.Action onComplete = null)
        {
            // Stored rather than run now; OnCandyAnimComplete invokes it when the candy-open clip
            // ends.
            _onRewardOpen = () =>
            {
                NGUITools.SetActive(_closedReward, false);
                NGUITools.SetActive(_openedReward, true);
                AttachCard(_defaultCardRoot);
                onComplete?.Invoke();
            };
            // Non-looping on track 0, so the clip completes once and fires the completion handler.
            _candyAnimation.state.SetAnimation(CANDY_ANIM_TRACK, CANDY_OPEN_ANIM, false);
            _cardIcon.gameObject.SetActive(true);
            // The sprite name is the item type's enum name.
            _cardIcon.spriteName = _itemType.ToString();
            _cardNumber.text = $"{_reward.Name}";
        }

        private void AttachCard(Transform parent)
        {
            Transform card = _cardIcon.transform;
            card.SetParent(parent);
            card.localPosition = Vector3.zero;
            card.localEulerAngles = Vector3.zero;
            card.localScale = Vector3.one;

            // The card itself is reset to zero offsets, so copying the candy root's local pose
            // onto the default root keeps the card in place when it changes parent.
            if (parent.Equals(_defaultCardRoot))
            {
                _defaultCardRoot.localPosition = _candyCardRoot.localPosition;
                _defaultCardRoot.localEulerAngles = _candyCardRoot.localEulerAngles;
                _defaultCardRoot.localScale = _candyCardRoot.localScale;
            }
        }

        private void ShowCollectionsPanel(System.Action onComplete = null)
        {
            // Uses the shifted open position while an ad banner is showing.
            AnimateCollectionsPanel(
                PermanentSingleton<ADController>.Instance.BannerShowed ? _openPanelShiftedPos : _openPanelPos,
                onComplete);
        }

        private void AnimateCollectionsPanel(float position, System.Action onComplete)
        {
            // With no collection view the callback is never called, so the remaining steps of the
            // sequence do not run.
            if (_collectionView == null)
            {
                return;
            }

            // SetTarget(this) lets DOTween.Kill(this) in InitCollectionsPanel and OnHide cancel
            // this tween.
            _collectionsViewRoot.transform.DOLocalMoveY(position, _panelAnimTime)
                .OnComplete(() =>
                {
                    onComplete?.Invoke();
                }).SetTarget(this);
        }

        private void MoveCardToPanel(System.Action onComplete = null)
        {
            // Start and target are captured once, and UpdateCardAnimation interpolates between
            // them on every tween update.
            _cardTargetPos = _collectionView.GetCardPosition(_itemIndex);
            _cardStartPos = _defaultCardRoot.position;
            _cardStartAngles = _defaultCardRoot.localEulerAngles;
            _cardStartScale = _defaultCardRoot.localScale.x;

            // The getter resets progress to 0. The tween then drives it to 1 over _cardAnimTime
            // after _cardAnimDelay, with a quintic ease-in.
            DOTween.To(() => _cardAnimDelta = 0f, (x) => { _cardAnimDelta = x; }, 1f, _cardAnimTime)
                .SetEase(Ease.InQuint)
                .SetDelay(_cardAnimDelay)
                .OnUpdate(UpdateCardAnimation)
                .OnComplete(() =>
                {
                    // When the card lands, it and the opened reward are hidden and the collection
                    // view is refreshed.
                    _cardIcon.gameObject.SetActive(false);
                    _openedReward.gameObject.SetActive(false);
                    _collectionView.UpdateState();
                    onComplete?.Invoke();
                })
                .SetTarget(this);
        }

        private void UpdateCardAnimation()
        {
            // X moves linearly with progress while Y follows _cardAnimPosCurve, giving a curved
            // path; for example, progress 0.5 from x 0 to x 2 gives x 1.
            float posX = Mathf.Lerp(_cardStartPos.x, _cardTargetPos.x, _cardAnimDelta);
            float posY = Mathf.Lerp(_cardStartPos.y, _cardTargetPos.y, _cardAnimPosCurve.Evaluate(_cardAnimDelta));
            // The world position's z is set to 0.
            _defaultCardRoot.position = new Vector3(posX, posY);

            float scale = Mathf.Lerp(_cardStartScale, _cardTargetScale, _cardAnimScaleCurve.Evaluate(_cardAnimDelta));
            _defaultCardRoot.localScale = Vector3.one * scale;

            // The z rotation straightens linearly to 0 as progress reaches 1.
            float angle = Mathf.Lerp(_cardStartAngles.z, 0f, _cardAnimDelta);
            _defaultCardRoot.localEulerAngles = new Vector3(_cardStartAngles.x, _cardStartAngles.y, angle);
        }

        private void CloseCollectionsPanel()
        {
            AnimateCollectionsPanel(_closePanelPos, () =>
            {
                // EndShow runs only if nothing hid the view while the panel was closing.
                if (_isShow)
                {
                    EndShow();
                }
            });
        }

        private void EndShow()
        {
            // Does nothing while skipping is disabled.
            if (_isSkipEnable)
            {
                OnHide();

                if (_onComplete != null)
                {
                    // Cleared before the call so a later EndShow cannot send the same reward twice.
                    var onComplete = _onComplete;
                    _onComplete = null;
                    onComplete(_reward);
                }
            }
        }

        private void OnHide()
        {
            DOTween.Kill(this);
            CancelInvoke(nameof(CloseCollectionsPanel));
            _onRewardOpen = null;
            _isShow = false;
            _isRewardOpened = false;
            // Skip is left enabled after hiding, and clearing the candy track lets the next Play
            // start the open clip fresh.
            _isSkipEnable = true;
            _animation.Play("HideCollectionReward", PlayMode.StopAll);
            _candyAnimation.state.ClearTrack(CANDY_ANIM_TRACK);
            _openCandyEffect.gameObject.SetActive(false);
        }
    }
}
