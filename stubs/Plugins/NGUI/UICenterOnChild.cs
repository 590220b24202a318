// Stand-in for NGUI's UICenterOnChild: centres its scroll view on a child with a SpringPanel and reports it.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;

	public OnCenterCallback onCenter;
	public SpringPanel.OnFinished onFinished;

	Transform mDefaultTarget;

	// This project's copy of NGUI adds these two: a snapping spring and a child to start on.
	public void SetUseFastSpringStrength()
	{
		springStrength = 10000f;
	}

	public void SetDefaultTarget(Transform target)
	{
		mDefaultTarget = target;
	}

	/// <summary>
	/// Springs the scroll view's panel so that the target sits at the centre of the visible area, on the axes
	/// the scroll view moves along, then calls onCenter; onFinished is called when the spring arrives.
	/// </summary>
	public void CenterOn(Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		UIPanel panel = sv != null ? sv.panel : null;
		if (target == null || panel == null) return;

		Transform panelTrans = panel.cachedTransform;
		Vector4 clip = panel.baseClipRegion;
		Vector2 co = panel.clipOffset;
		Vector3 offset = panelTrans.InverseTransformPoint(target.position) - new Vector3(clip.x + co.x, clip.y + co.y);
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;

		SpringPanel.Begin(panel.cachedGameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
		if (onCenter != null) onCenter(target.gameObject);
	}
}
