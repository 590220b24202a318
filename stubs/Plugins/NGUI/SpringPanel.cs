// Stand-in for NGUI's SpringPanel: eases a panel to a target on the frame loop, then calls onFinished.
using System;
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	public OnFinished onFinished;

	UIPanel mPanel;

	/// <summary>
	/// Moves a share of the remaining distance each frame (1 - e^(-strength * dt)); within a hundredth of a
	/// unit it snaps, stops and calls onFinished.
	/// </summary>
	void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		float k = 1f - (float)Math.Exp(-strength * Time.unscaledDeltaTime);
		Vector3 after = before + (target - before) * k;
		bool done = (target - after).sqrMagnitude < 0.0001f;
		if (done) after = target;
		t.localPosition = after;

		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		if (mPanel != null)
		{
			Vector3 moved = after - before;
			Vector2 co = mPanel.clipOffset;
			co.x -= moved.x;
			co.y -= moved.y;
			mPanel.clipOffset = co;
		}

		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	/// <summary>
	/// Gets or adds the spring on the panel's object and sends it towards pos (a local position).
	/// </summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
