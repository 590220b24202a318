/*
 * Keeps a renderer's materials drawing at a chosen render queue, or just above an NGUI widget.
 * Awake collects the materials into changeMaterial, and Update reapplies the queue to them every
 * frame, in the editor too.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class UISortBehavior : MonoBehaviour
{
	[SerializeField]
	private Renderer _renderer;

	[SerializeField]
	private UIWidget _targetWidget;

	[SerializeField]
	private int _renderQueue;
	[SerializeField]
	private Material[] changeMaterial;

	private void Awake()
	{
		var newSharedMaterials = new List<Material>();
		var sharedMaterials = new List<Material>();
		
		_renderer = GetComponent<Renderer>();
			
		if (_renderer != null)
		{
			sharedMaterials.AddRange(_renderer.sharedMaterials);
			
			// Not copied here: these are the shared material assets, so the queue change reaches
			// every object that uses them.
			CheckAndCopyMaterials(ref sharedMaterials, false);

			_renderer.sharedMaterials = sharedMaterials.ToArray();
			
			newSharedMaterials.AddRange(sharedMaterials);
		}

		// Reached only when the renderer gave no non-null materials; the particle material is
		// copied, so only this instance changes.
		if (newSharedMaterials.Count == 0)
		{
			var pSystemRenderer = GetComponent<ParticleSystemRenderer>();
			if (pSystemRenderer != null)
			{
				sharedMaterials.Clear();
				sharedMaterials.Add(pSystemRenderer.sharedMaterial);
				CheckAndCopyMaterials(ref sharedMaterials);
				
				if (sharedMaterials != null && sharedMaterials.Count > 0)
				{
					pSystemRenderer.sharedMaterial = sharedMaterials[0];
					newSharedMaterials.AddRange(sharedMaterials);
				}
			}
		}
		
		changeMaterial = newSharedMaterials.ToArray();

		foreach (var material in changeMaterial)
		{
			if (material != null)
			{
				material.renderQueue = _renderQueue;
			}
		}
	}

	/// <summary>
	/// Removes nulls in place and, when asked, replaces each remaining entry with a new copy. For
	/// example, [A, null, B] becomes [A, B], and stepping i back keeps B from being skipped.
	/// </summary>
	private void CheckAndCopyMaterials(ref List<Material> curMats, bool createCopyMaterial = true)
	{for (var i = 0; i < curMats.Count; i++)
		{
			if (curMats[i] == null)
			{
				curMats.RemoveAt(i);
				i--;
			}
			else if(createCopyMaterial)
			{
				curMats[i] = new Material(curMats[i]);
			}
		}
	}

	private void Update()
	{
		if(changeMaterial != null)
		{
			Material mat = null;

			for (var i = 0; i < changeMaterial.Length; i++)
			{
				mat = changeMaterial[i];

				if (_targetWidget == null)
				{
					mat.renderQueue = _renderQueue;
				}
				else
				{
					if (_targetWidget.drawCall != null)
					{
						// One above the widget's draw call, so 3000 gives 3001 and the material
						// renders over the widget. The value is stored so it still holds in frames
						// where the draw call is missing.
						mat.renderQueue = _targetWidget.drawCall.renderQueue + 1;
					}
					_renderQueue = mat.renderQueue;
				}
			}
		}
	}
}
