/*
 * Shows a single boost for purchase in an animated popup. Setting Boost fills the icon, price,
 * name and description. The buy button only raises BuyButtonClicked with that boost, leaving the
 * purchase to subscribers. Show logs a store-open analytics event before the popup opens. The game
 * object is activated before showing and deactivated after hiding, when PopupClosed is raised.
 */
using System;
using BubbleBirds5.Model.Boosts;
using Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;
using UnityEngine;

namespace BubbleBirds5.View.Boosts
{
	public class BoostPopup : PopupAnimated
	{
	    [SerializeField]
	    private UIButton _closeButton;
        
        [SerializeField]
        private UIButton _buyButton;
        
        [SerializeField]
        private UILabel _buyLabel;
        
        [SerializeField]
        private UILabel _boostDescriptionLabel;
        
        [SerializeField]
        private UISprite _boostSprite;
	    
	    [SerializeField]
	    private UILabel _boostNameLabel;
	    
	    [SerializeField]
	    private UILabel _numberBoostLabel;
	    
        public event Action<Boost> BuyButtonClicked;
        public event Action PopupClosed;
	    
	    private Boost _boost;

	    /// <summary>
	    /// The icon sprite name comes from the boost type name with its first letter lowercased,
	    /// plus a Big suffix for every type except BossHP. Example: a type named Xyz gives xyzBig,
	    /// and BossHP gives bossHP.
	    /// </summary>
	    public Boost Boost
	    {
	        get { return _boost; }
	        set
	        {
	            _boost = value;

	            if (Boost != null)
	            {
	                string boostName = Boost.Type.ToString();
	                char firstlLatterLextercase = boostName.ToLower()[0];
	                string rest = boostName.Substring(1);

	                if (boostName == "BossHP")
	                {
	                    boostName = string.Format("{0}{1}", firstlLatterLextercase, rest);
	                }
	                else
	                {
	                    boostName = string.Format("{0}{1}Big", firstlLatterLextercase, rest);
	                }
	                
	                _boostSprite.spriteName = boostName;
	                _boostSprite.MakePixelPerfect();
	            }
	            // The D format writes the price as a plain whole number.
	            _buyLabel.text = _boost.Price.ToString("D");    //Price
	            _boostNameLabel.text = _boost.Name;             //Name
	            _boostDescriptionLabel.text = _boost.Desciption;  //description
	        }
	    }

	    private void Awake()
	    {
	        // Buttons are wired once in Awake, so each click is handled once per popup instance.
	        _closeButton.onClick.Add(new EventDelegate(CloseButtonOnClick));
	        _buyButton.onClick.Add(new EventDelegate(BuyButtonOnClick));
	    }

	    private void CloseButtonOnClick()
	    {
	        Hide();
	    }

	    private void BuyButtonOnClick()
	    {
	        if (BuyButtonClicked != null)
	        {
	            BuyButtonClicked(Boost);
	        }
	    }
	    
	    /// <summary>
	    /// The source string is passed to analytics along with the fixed Boost store name.
	    /// </summary>
	    public void Show(string source)
        {
            PermanentSingleton<AnalyticsController>.Instance.LogStoreOpened("Boost", source, "hard");
            base.Show();
        }

        public override void BeforeShow()
        {
            NGUITools.SetActive(this.gameObject, true);
        }

        /// <summary>
        /// PopupClosed is raised only after the base hide handling has run and the object is
        /// inactive.
        /// </summary>
        public override void AfterHide()
        {
            base.AfterHide();
            
            NGUITools.SetActive(this.gameObject, false);

            if (PopupClosed != null)
            {
                PopupClosed();
            }
        }

	}
}
