/*
 * Refreshes NGUI widgets and rebuilds Spine skeleton animations after a material loader reports
 * that loading has finished. A refresh can start in two ways: when the component is enabled, or
 * when the all-materials-loaded global event arrives. Both paths go through one guard that does
 * nothing until the loader exists and reports it has finished. The loader is looked up by tag once
 * and then cached in a static field that every instance shares.
 */
using System.Collections.Generic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model;
using Spine.Unity;
using UnityEngine;

namespace BubbleBirds5.Bundle
{
	/// <summary>
	/// Класс для загрузки Атласов на сланах симейджей в спайн аниматоре.
	/// </summary>
	public class UIUpdateManager : MonoBehaviour
	{
		/// <summary>
		/// Static, so the tag lookup runs only while the cache is still null, and every instance
		/// reuses the result.
		/// </summary>
		private static MaterialLoader _materialManager;

		[SerializeField] private GameObject _rootObject;
		[SerializeField] private UIWidget[] _updateWidgets;
		[SerializeField] private SkeletonAnimation[] _spineAnims;

		private MaterialLoader MaterialManager
		{
			get
			{
				if (_materialManager == null)
				{
					GameObject obj = GameObject.FindGameObjectWithTag("MaterialLoader");
					_materialManager = obj.GetComponent<MaterialLoader>();
				}

				return _materialManager;
			}
		}

		/// <summary>
		/// Unity calls Reset in the editor when the component is added or reset. It points the root
		/// at this object and collects every SkeletonAnimation in the children, inactive ones
		/// included. _updateWidgets is left unchanged.
		/// </summary>
		void Reset()
		{
			_rootObject = gameObject;
			List<SkeletonAnimation> list = new List<SkeletonAnimation>();
			list.AddRange(GetComponentsInChildren<SkeletonAnimation>(true));
			_spineAnims = list.ToArray();
		}

		void Awake()
		{
			// The listener is added in Awake and removed in OnDestroy, not in OnEnable and
			// OnDisable, so the event still triggers a refresh while the object is disabled.
			GEvents.AddListener<GE_Common.OnLoadAllMaterial>(OnEndLoadMaterial);
		}

		void OnDestroy()
		{
			GEvents.RemoveListener<GE_Common.OnLoadAllMaterial>(OnEndLoadMaterial);
		}

		void OnEnable()
		{
			RefreshUI();
		}

		private void OnEndLoadMaterial(GE_Common.OnLoadAllMaterial data)
		{
			RefreshUI();
		}

		private void RefreshUI()
		{
			// An OnEnable that comes before loading finishes does nothing here, and the later load
			// event does the refresh instead.
			if (MaterialManager == null || MaterialManager.IsFinishedLoad == false)
				return;

			//root object
			if (_rootObject != null)
			{
				NGUITools.MarkParentAsChanged(_rootObject.gameObject);
			}

			//update widgets
			if (_updateWidgets != null)
			{
				foreach (UIWidget widget in _updateWidgets)
				{
					if (widget != null)
					{
						widget.MarkAsChanged();
					}
				}
			}

			//spine animation
			if (_spineAnims != null)
			{
				foreach (SkeletonAnimation anim in _spineAnims)
				{
					// Animations whose skeleton is still null are skipped.
					if (anim != null && anim.skeleton != null)
					{
						if (anim.skeletonDataAsset != null)
						{
							// The atlases and then the data asset are cleared before
							// Initialize(true). This makes the skeleton rebuild from freshly
							// loaded atlas and skeleton data instead of cached ones.
							foreach (var atlasAsset in anim.skeletonDataAsset.atlasAssets)
							{
								if (atlasAsset != null)
								{
									atlasAsset.Clear();
								}
							}

							anim.skeletonDataAsset.Clear();
						}

						anim.Initialize(true);
					}
				}
			}
		}

		/// <summary>
		/// An editor-only manual test. It reports a clear event whose completion callback reports
		/// the matching recovery event.
		/// </summary>
		[ContextMenu("Test update spine")]
		void TestSpineUpdate()
		{
			GE_Common.ClearBundleMaterial e = new GE_Common.ClearBundleMaterial();
			e.onComplete = RecoveryMaterial;
			GEvents.Report(e);
		}

		private void RecoveryMaterial()
		{
			GE_Common.RecoveryBundleMaterial e = new GE_Common.RecoveryBundleMaterial();
			e.onComplete = () => { };
			GEvents.Report(e);
		}
	}
}
