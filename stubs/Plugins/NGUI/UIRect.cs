// Stand-in for NGUI's UIRect: the base of widgets and panels, holding anchors and alpha; lays nothing out.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public int absolute = 0;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public abstract float alpha { get; set; }

	public UIRoot root
	{
		get { return GetComponentInParent<UIRoot>(); }
	}

	// Anchors are held, not applied: nothing is laid out against the screen.
	public void UpdateAnchors() { }

	public void ResetAndUpdateAnchors() { }
}
