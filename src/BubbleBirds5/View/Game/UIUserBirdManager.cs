/*
 * Fills a player bird's avatar and crown from a BirdParameters record. SetParameters picks the
 * picture source from the user type, loading it into the web texture directly or through a
 * callback from the leaderboard data singleton. It sets a crown sprite from the place only when
 * the state is BeatPlayer.
 */
using BubbleBirds5.Leaderboard;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.UI;
using CalveVel.Users;
using UnityEngine;

namespace BubbleBirds5.View.Game
{
    public sealed class UIUserBirdManager : MonoBehaviour
    {
        /// <summary>
        /// Plain data passed into SetParameters; of its fields only user is checked for null.
        /// </summary>
        public sealed class BirdParameters
        {
            public User user;
            public int place;
            public ResultView.StateWinView state;
        }

        [SerializeField]
        private UIWebTexture webTexture;
        [SerializeField] 
        private UISprite iconCrown;

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the Inspector; the true
        /// argument lets it find the web texture on an inactive child.
        /// </summary>
        private void Reset()
        {
            webTexture = GetComponentInChildren<UIWebTexture>(true);
        }

        public void SetParameters(BirdParameters param)
        {
            // Inactive birds and null users are left untouched, and user types other than Facebook
            // and Virtual keep whatever picture they already had.
            if (gameObject.activeInHierarchy && param.user != null)
            {
                if (param.user.Type == UserType.Facebook)
                {
                    webTexture.LoadImage(param.user.Info.Picture.URL, true, null, null);
                }
                
                //Friends Leaderboard
                if (param.user.Type == UserType.Virtual)
                {
                    PermanentSingleton<DataUserLeaderboard>.Instance.GetTextureVirtualFreind(param.user.Info.Picture.URL,
                        delegate(Texture tx, object data) { webTexture.SetTexture(tx);});
                }


                switch (param.state)
                {
                    case ResultView.StateWinView.BeatPlayer: 
                        // The crown sprite is optional; without it the state is ignored.
                        if (iconCrown != null)
                        {
                            iconCrown.spriteName = GetTextureCrownForPlace(param.place);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Places 1, 2 and 3 get gold, silver and bronze; any other place, including 0 or a
        /// negative number, gets the none sprite.
        /// </summary>
        private string GetTextureCrownForPlace(int num)
        {
            switch (num)
            {
                case 1:
                    return "Gold_Crown_win";
                case 2:
                    return "Silver_Crown_win";
                case 3:
                    return "Bronze_Crown_win";
                default:
                    return "noneImgCrown";
            }
        }
    }
}
