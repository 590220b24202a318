/*
 * Drives one location card. Initialize takes a location model, requests the card texture from the
 * asset bundle loader, writes the number labels and shows a silver, golden or locked look
 * according to the location's state. Cards that are not Closed also get a per-location effect
 * prefab from Resources. That effect is visible only while the card is selected, together with the
 * outline particles. Clicks are forwarded through OnCardLocationClickEvent with the card itself.
 * The onComplete callback runs once the texture load succeeds or fails.
 */
using BubbleBirds5.Bundle;
using System;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace Assets.Scripts.CardsScreen.View
{
    public class CardLocationView : MonoBehaviour
    {
        /// <summary>
        /// Only selection is tracked here. The locked, passed or current look comes from the
        /// model's LocationState.
        /// </summary>
        public enum CardLocationState
        {
            None = 0,
            Selected = 1
        }

        [SerializeField]
        private UITexture _locationSprite;
        [SerializeField]
        private GameObject _lockedObject;
        [SerializeField]
        private GameObject _silverOutline;
        [SerializeField]
        private GameObject _goldenOutline;
        [SerializeField]
        private UILabel _silverLocationNumber;
        [SerializeField]
        private UILabel _goldenLocationNumber;
        [SerializeField]
        private UIButton _cardLocationButton;
        [SerializeField]
        private ParticleSystem _outlineFX;

        /// <summary>
        /// This stays null for Closed locations or when no prefab exists at the resource path,
        /// which is why SetSelectState checks it.
        /// </summary>
        private GameObject _innerFX;
        /// <summary>
        /// Invoked by both the success handler and the failure handler of the texture request.
        /// </summary>
        private Action _onComplete;

        public event Action<CardLocationView> OnCardLocationClickEvent;

        public Model.ILocationModel Location { get; private set; }
        public CardLocationState State { get; private set; }

        public void Initialize(
            Model.ILocationModel locationModel,
            Action onComplete)
        {
            _onComplete = onComplete;
            Location = locationModel;

            // Closed cards get no inner effect, so selecting them later toggles only the outline
            // particles.
            if (locationModel.CurrentState != Model.LocationState.Closed)
            {
                _innerFX = CreateInnerFX(locationModel.StaticData.LocationID, transform);
            }

            SetLocationSprite(locationModel.StaticData.SpriteName);
            SetLocationNumber(locationModel.StaticData.LocationID);
            SetCardLocationView(locationModel.CurrentState);
            // A fresh card has State None, the enum default, so both selection effects start
            // hidden.
            SetSelectState(State == CardLocationState.Selected);
        }

        public void SetCardLocationState(CardLocationState state)
        {
            // Repeat calls with the same state do nothing, so the effects are toggled only on a
            // real change.
            if (State != state)
            {
                State = state;
                SetSelectState(state == CardLocationState.Selected);
            }
        }

        // Use this for initialization
        void Start()
        {
            State = CardLocationState.None;
            // Hooks the NGUI button to the click event. OnDestroy clears this list again.
            _cardLocationButton.onClick.Add(new EventDelegate(RaiseOnCardLocationClickEvent));
        }

        private void OnDestroy()
        {
            _cardLocationButton.onClick.Clear();
        }

        private GameObject CreateInnerFX(int numLocation, Transform parent)
        {
            // The {0:00} format pads the ID to two digits, so location 7 loads CardFX_07 and
            // location 12 loads CardFX_12.
            const string folderLocation = "CardLocation/CardEffects/CardFX_{0:00}";

            string res = string.Format(folderLocation, numLocation);

            UnityEngine.Object prefab = Resources.Load(res);

            UnityEngine.Object go = null;

            // A missing prefab is not treated as an error. The method returns null and the card
            // has no inner effect.
            if (prefab != null)
            {
                go = Instantiate(prefab, parent);
            }

            return go as GameObject;
        }

        private void SetLocationSprite(string spriteName)
        {
            // The result comes back through OnCompleteLoad or OnFailLoad rather than as a return
            // value. The texture named spriteName is looked up in the spacematerial bundle.
            RequestLoadAsset<Texture2D> request = new RequestLoadAsset<Texture2D>(
                spriteName,
                "spacematerial",
                OnCompleteLoad,
                OnFailLoad,
                null);

            PermanentSingleton<AssetBundleLoader>.Instance.LoadAsset(request);
        }

        private void OnFailLoad(FailRequestLoad obj)
        {
            // A failure is logged and still reported through _onComplete, so the completion
            // callback fires either way.
            Debug.LogErrorFormat("Error load texture: {0}", obj.msgError);

            if (_onComplete != null)
            {
                _onComplete();
            }
        }

        private void OnCompleteLoad(Texture2D arg1, object arg2)
        {
            _locationSprite.mainTexture = arg1;

            if (_onComplete != null)
            {
                _onComplete();
            }
        }

        private void SetCardLocationView(Model.LocationState locationState)
        {
            // Only three states get a look. Any other LocationState leaves every object as it was.
            switch (locationState)
            {
                case Model.LocationState.Closed:
                    SetCardLocationClosed();
                    break;
                case Model.LocationState.Passed:
                    SetCardLocationOpened();
                    break;
                case Model.LocationState.CurrentProgress:
                    SetCardLocationCurrentProgress();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A closed card shows the silver frame and number, with the lock object in place of the
        /// picture.
        /// </summary>
        private void SetCardLocationClosed()
        {
            SetSilverOutlineVisability(true);
            SetGoldenOutlineVisability(false);

            SetSilverLocationNumberVisability(true);
            SetGoldenLocationNumberVisability(false);

            SetLocationSpriteVisability(false);
            SetLockedObjectVisability(true);
        }

        /// <summary>
        /// A passed card matches a closed one except that the picture replaces the lock.
        /// </summary>
        private void SetCardLocationOpened()
        {
            SetSilverOutlineVisability(true);
            SetGoldenOutlineVisability(false);

            SetSilverLocationNumberVisability(true);
            SetGoldenLocationNumberVisability(false);

            SetLocationSpriteVisability(true);
            SetLockedObjectVisability(false);
        }

        /// <summary>
        /// The current location alone uses the golden frame and number.
        /// </summary>
        private void SetCardLocationCurrentProgress()
        {
            SetSilverOutlineVisability(false);
            SetGoldenOutlineVisability(true);

            SetSilverLocationNumberVisability(false);
            SetGoldenLocationNumberVisability(true);

            SetLocationSpriteVisability(true);
            SetLockedObjectVisability(false);
        }

        private void SetSilverOutlineVisability(bool visible)
        {
            _silverOutline.SetActive(visible);
        }

        private void SetGoldenOutlineVisability(bool visible)
        {
            _goldenOutline.SetActive(visible);
        }

        private void SetSilverLocationNumberVisability(bool visible)
        {
            _silverLocationNumber.gameObject.SetActive(visible);
        }

        private void SetGoldenLocationNumberVisability(bool visible)
        {
            _goldenLocationNumber.gameObject.SetActive(visible);
        }

        private void SetLocationSpriteVisability(bool visible)
        {
            _locationSprite.gameObject.SetActive(visible);
        }

        private void SetLockedObjectVisability(bool visible)
        {
            _lockedObject.SetActive(visible);
        }

        private void SetLocationNumber(int locationNumber)
        {
            // Both labels get the same text because the state decides which one is visible.
            _silverLocationNumber.text = locationNumber.ToString();
            _goldenLocationNumber.text = locationNumber.ToString();
        }

        private void RaiseOnCardLocationClickEvent()
        {
            if (OnCardLocationClickEvent != null)
            {
                OnCardLocationClickEvent(this);
            }
        }

        /// <summary>
        /// Shows or hides both selection effects together. The inner effect may be absent.
        /// </summary>
        private void SetSelectState(bool val)
        {
            if (_innerFX != null)
            {
                _innerFX.SetActive(val);
            }

            _outlineFX.gameObject.SetActive(val);
        }
    }
}
