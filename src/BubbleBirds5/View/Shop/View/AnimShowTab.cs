/*
 * Slides a scroll view up into place over half a second by tweening a y value from -2500 to 0.
 * Each step moves the view's transform and shifts the panel clip offset the opposite way. It runs
 * on enable and on StartAnim, which also stores a completion callback. At the end the scroll view
 * is reset and the callback invoked.
 */
using DG.Tweening;
using UnityEngine;

namespace BubbleBirds5.View.Shop.View
{
	public class AnimShowTab : MonoBehaviour
	{
		private const float TimeAnim = 0.5f;
		private const float StartYAnim = -2500f;
		
		[SerializeField] private UIScrollView _scrollView;
		[SerializeField] private UIPanel _scrollPanel;
		[HideInInspector] public float _scrollYAnim = 0.0f;
		private float _offsetScroll = -172;
		private System.Action _onComplete;

		public void PreStartAnim()
		{
			SetScrollValue(StartYAnim);
		}
		
		public void StartAnim(System.Action onComplete)
		{
			_onComplete = onComplete;
			SetScrollValue(StartYAnim);
			AnimShow();
		}
		
		private void OnEnable()
		{
			SetScrollValue(StartYAnim);
			AnimShow();
		}

		private void AnimShow()
		{
			_scrollYAnim = StartYAnim;
			SetScrollValue(_scrollYAnim);
			// Killing tweens that target this component first stops a restart from running two
			// tweens at once.
			DOTween.Kill(this, false);
			DOTween.To(() => _scrollYAnim, x => _scrollYAnim = x, 0f, TimeAnim)
			.OnUpdate(OnUpdateAnimScroll)
			.OnComplete(OnEndAnim)
			.SetEase(Ease.InOutCirc)
			.SetTarget(this);
		}

		private void OnEndAnim()
		{
			_scrollView.ResetPosition();
			_scrollView.UpdatePosition();
			if (_onComplete != null)
			{
				_onComplete();
			}
		}

		private void OnUpdateAnimScroll()
		{
			SetScrollValue(_scrollYAnim);
		}

		private void SetScrollValue(float scrollY)
		{
			// The transform gets scrollY plus -172 while the clip gets -scrollY, so the content
			// moves and the visible window stays; e.g. -2500 places the view at -2672 with clip y
			// 2500.
			_scrollView.transform.localPosition = new Vector3(_scrollView.transform.localPosition.x, scrollY + _offsetScroll);
			var clipOffset = _scrollPanel.clipOffset;
			clipOffset.y = -scrollY;
			_scrollPanel.clipOffset = clipOffset;
		}
	}
}
