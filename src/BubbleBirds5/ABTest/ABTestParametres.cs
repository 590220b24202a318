/*
 * Holds the tunable gameplay values with built-in defaults, which stay in force for any key a
 * parsed config leaves out. Setters are protected, so outside code changes the three public values
 * only through Parse; the base Parse does nothing and ABTestParser reads the known keys. The
 * difficulty divider is the exception, set directly through SetTestMinDifficultyDivider.
 */
using Boomlagoon.JSON;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.ABTest
{
    public class ABTestParametres
    {
        private int _countCoinsOnStartGame = 200;
        public int CountCoinsOnStartGame
        {
            get { return _countCoinsOnStartGame; }
            protected set { _countCoinsOnStartGame = value; }
        }

        private bool _isShowBtnAdsForExtraBirds = true;
        public bool IsShowBtnAdsForExtraBirds
        {
            get { return _isShowBtnAdsForExtraBirds; }
            protected set { _isShowBtnAdsForExtraBirds = value; }
        }
        
        private int _numberExtraBirdsForAds = 3;
        public int NumberExtraBirdsForAds
        {
            get { return _numberExtraBirdsForAds; }
            protected set { _numberExtraBirdsForAds = value; }
        }

        /// <summary>
        /// The floor of a generated level's domain is its base domain divided by this; 1 (group
        /// a) leaves the board builder's level settings off. Only the test panels change it.
        /// </summary>
        private int _minDifficultyDivider = 1;

        public int GetMinDifficultyDivider()
        {
            return _minDifficultyDivider;
        }

        public void SetTestMinDifficultyDivider(int divider)
        {
            _minDifficultyDivider = divider;
        }

        public virtual void Parse(JSONObject jsonParam)
        {
            
        }
    }

    public class ABTestParser : ABTestParametres
    {
        /// <summary>
        /// Each key is optional and later calls overwrite earlier ones, so the defaults file and
        /// then the A/B config can both be applied; numbers are truncated to int, so 3.7 becomes 3.
        /// </summary>
        public override void Parse(JSONObject jsonParam)
        {
            // A null object leaves every value as it was.
            if (jsonParam == null)
                return;

            if (jsonParam.ContainsKey("count_coins_onStartGame"))
            {
                CountCoinsOnStartGame = (int) jsonParam.GetNumber("count_coins_onStartGame");
            }

            if (jsonParam.ContainsKey("isShowBtnAdsForExtraBirds"))
            {
                IsShowBtnAdsForExtraBirds = jsonParam.GetBoolean("isShowBtnAdsForExtraBirds");
            }

            if (jsonParam.ContainsKey("numberExtraBirdsForAds"))
            {
                NumberExtraBirdsForAds = (int) jsonParam.GetNumber("numberExtraBirdsForAds");
            }
        }
    }
}
