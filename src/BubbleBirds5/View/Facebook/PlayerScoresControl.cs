/*
 * One leaderboard entry that shows the avatar, number and score taken from an IHighScoreResult.
 * Assigning a result fills all three; assigning null clears the avatar and empties both labels.
 * Active only switches the avatar and keeps its own copy of the value.
 */
using CalveVel.Model.HighScores;
using UnityEngine;

namespace BubbleBirds5.View.Facebook
{
    public class PlayerScoresControl : MonoBehaviour
    {
        #region Serializable fields

        [SerializeField]
        private AvatarControl _avatarControl;

        [SerializeField]
        private UILabel _scoresLabel;

        [SerializeField]
        private UILabel _numberLabel;

        #endregion

        #region Fields

        private IHighScoreResult _highScoreResult;

        /// <summary>
        /// Starts true, though the avatar is touched only when Active is set.
        /// </summary>
        private bool _active = true;

        #endregion

        #region Properties

        public bool Active
        {
            get { return _active; }
            set 
            {
                _active = value;
                _avatarControl.Active = _active;
            }
        }

        public IHighScoreResult HighScoreResult
        {
            get { return _highScoreResult; }
            set
            {
                _highScoreResult = value;
                if (_highScoreResult != null)
                {
                    _avatarControl.SetUser(_highScoreResult.User);
                    _numberLabel.text = _highScoreResult.Number.ToString("0");
                    // The space is a literal in the pattern, and extra digits go to the leftmost
                    // group. So 12345 shows as "12 345" and 1234567 as "1234 567".
                    _scoresLabel.text = _highScoreResult.Scores.ToString("### ##0");
                }
                else
                {
                    _avatarControl.Clear();
                    _numberLabel.text = string.Empty;
                    _scoresLabel.text = string.Empty;
                }
            }
        }
        #endregion
        #region Public methods

        /// <summary>
        /// Marks both labels as changed so they are rebuilt, without changing their text.
        /// </summary>
        public void RefreshUI()
        {
            _scoresLabel.MarkAsChanged();
            _numberLabel.MarkAsChanged();
        }

        #endregion
    }
}
