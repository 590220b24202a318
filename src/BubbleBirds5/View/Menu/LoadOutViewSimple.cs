/*
 * Shows or hides the star sprites on the simple load-out view according to how many stars the
 * current level has earned.
 */
namespace BubbleBirds5.View.Menu
{
    public class LoadOutViewSimple : LoadOutView
    {
        [UnityEngine.SerializeField] private UISprite[] _starSprites;

        protected override void UpdateLevelProgress()
        {
            // This counter is 1-based, so the star at index i is shown only when i+1 <= Stars.
            // With three sprites and Stars = 2, the first two are shown. With no LevelProgress,
            // all stars are hidden.
            var currenLevelNum = 1;
            for (int i = 0, len = _starSprites.Length; i < len; i++)
            {
                var canShow = LevelProgress != null && currenLevelNum <= LevelProgress.Stars;
                NGUITools.SetActive(_starSprites[i].gameObject, canShow);

                currenLevelNum++;
            }
        }
    }
}
