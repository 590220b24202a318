/*
 * Shows the icon of a level's first reward and plays a hint animation that can report back through
 * a stored callback. When a reward exists, it also waits once for the global material-load event,
 * then resizes and redraws the icon at the end of the next frame.
 */
using UnityEngine;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;

namespace BubbleBirds5.View.Map.Controls
{
	public class LevelRewardHint : MonoBehaviour
	{
	    [SerializeField] private UISprite _rewardIcon;
	    [SerializeField] private UnityEngine.Animation _rewardHintAnimation;

	    private System.Action _rewardHintAnimationCallback;

        public void Init(Model.Level.LevelFileData level)
	    {
	        // Levels without rewards keep the sprite as it was set up and never subscribe to the
	        // material event.
	        if (level.LevelRewards != null && level.LevelRewards.Count > 0)
	        {
	            _rewardIcon.spriteName = string.Format("reward_{0}", RewardApplyController.Instance.GetNameIconForReward(level.LevelRewards[0].type));
	            GEvents.AddListener<GE_Common.OnLoadAllMaterial>(UpdateIcon);
	        }
	    }

	    public void OnDestroy()
	    {
	        GEvents.RemoveListener<GE_Common.OnLoadAllMaterial>(UpdateIcon);
	    }

	    public void PlayRewardHintAnimation(System.Action callback = null)
	    {
	        _rewardHintAnimationCallback = callback;
	        _rewardHintAnimation.Play("RewardHintAnimation");
	    }

	    public void RewardHintAnimationCallback()
        {
	        // Runs the callback passed to the latest PlayRewardHintAnimation call; with none
	        // stored it does nothing.
	        if (_rewardHintAnimationCallback != null)
            {
	            _rewardHintAnimationCallback();
	        }
	    }

	    private void UpdateIcon(GE_Common.OnLoadAllMaterial mat){
	        // Unsubscribes before acting, so the resize happens at most once per subscription.
	        GEvents.RemoveListener<GE_Common.OnLoadAllMaterial>(UpdateIcon);
	        StartCoroutine(UpdateIconCoroutine());
	    }
	    
	    private System.Collections.IEnumerator UpdateIconCoroutine(){
	        yield return new WaitForEndOfFrame();
	        _rewardIcon.MakePixelPerfect();
	        _rewardIcon.SetDirty();
	    }
	}
}
