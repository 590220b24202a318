/*
 * Loading screen that, when shown with info, turns on every cached label under the image roots,
 * shows one randomly chosen image, gives each background sprite a random alpha and starts a
 * coroutine that animates a dots indicator once per second. Init must run first, because it fills
 * the label list that Show and the scene-load callback toggle. While enabled, it listens to
 * Unity's sceneLoaded and turns those labels off when a scene finishes loading. The first disable
 * clears the shared first-loading flag, and OnEnable reads that flag to decide whether the
 * progress bar is visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using CalveVel.View;
using BubbleBirds5.ProgressBar.View;

namespace BubbleBirds5.View.Loading
{
	public class LoadingView : LoadingViewBase
	{
		[SerializeField]
		private GameObject[] _images;

		[SerializeField]
		private UISprite[] _bgImages;

		[SerializeField]
		private ProgessBarLoadingView _progressBar;

		private LoadingInfoModel _currentInfo;

		private LoadingPhraseModel _currentPhrase;

		/// <summary>
		/// -1 means no image has been shown yet, so ShowNextImage has no previous image to
		/// deactivate.
		/// </summary>
		private int _currentImage = -1;

		private string _currentBirdSprite;

		private string _currentBackSprite;

		private string _actionLabelText;

		private string[] _commonBirds = new string[]
		{
			"bird_2",
			"bird_3",
			"bird_4"
		};

		private string[] _adBirds = new string[]
		{
			"ad_bird_1"
		};

		private string[] _commonBackgrounds = new string[]
		{
			"back_2",
			"back_3",
			"back_4"
		};

		private string[] _adBackgrounds = new string[]
		{
			"ad_back_1"
		};

		/// <summary>
		/// Distinct labels gathered by Init from all image roots. Duplicates are skipped so each
		/// label is toggled once.
		/// </summary>
		private List<UILabel> _allLabelMsg = new List<UILabel>();

		public override void Init()
		{
			GameObject[] images = this._images;
			for (int i = 0; i < images.Length; i++)
			{
				// Passing true includes inactive children, so labels under currently hidden images
				// are cached too.
				UILabel[] componentsInChildren = images[i].GetComponentsInChildren<UILabel>(true);
				for (int j = 0; j < componentsInChildren.Length; j++)
				{
					UILabel item = componentsInChildren[j];
					if (!this._allLabelMsg.Contains(item))
					{
						this._allLabelMsg.Add(item);
					}
				}
			}
		}

		private void OnEnable()
		{
			// Progress bar visibility follows the static first-loading flag shared through the
			// base class.
			NGUITools.SetActive(this._progressBar.gameObject, LoadingViewBase._isFirstLoading);
			SceneManager.sceneLoaded += new UnityAction<Scene, LoadSceneMode>(this.OnLevelFinishedLoading);
		}

		private void OnDisable()
		{
			// Clearing the shared flag here means every later enable of this view hides the
			// progress bar, unless something sets the flag again.
			LoadingViewBase._isFirstLoading = false;
			SceneManager.sceneLoaded -= new UnityAction<Scene, LoadSceneMode>(this.OnLevelFinishedLoading);
		}

		public override void Show(bool showPhrases = true)
		{
			if (!base.Showed)
			{
				base.Show(showPhrases);
			}
		}

		public override void Show(LoadingInfoModel info, bool showPhrases)
		{
			// Setup runs only when the base reports the view as not already showing, so repeated
			// calls leave the running coroutine alone.
			if (!base.Showed)
			{
				base.Show(showPhrases);
				this.SetActiveLabels(true);
				this.hideImages();
				this._currentInfo = info;
				// All images are deactivated before one is picked, so only the chosen image stays
				// visible.
				GameObject[] images = this._images;
				for (int i = 0; i < images.Length; i++)
				{
					GameObject go = images[i];
					NGUITools.SetActive(go, false);
				}
				this.ShowNextImage();
				this.SetRandomTransparent();
				// Started by name so that WaitAndHide can stop it with StopCoroutine using the
				// same string.
				base.StartCoroutine("UpdateMessage");
			}
		}

		public override void Hide()
		{
			this.WaitAndHide();
		}

		private void WaitAndHide()
		{
			base.StopCoroutine("UpdateMessage");
			// Puts the stored action text back on the label before the base hides the view.
			this._currentActionLabel.text = this._actionLabelText;
			this.hideImages();
			base.Hide();
		}

		private void SetActiveLabels(bool val)
		{
			foreach (UILabel current in this._allLabelMsg)
			{
				current.enabled = val;
			}
		}

		private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
		{
			// Once the newly loaded scene is ready, the cached labels are switched off.
			this.SetActiveLabels(false);
		}

		private void hideImages()
		{
		}

		private void SetRandomTransparent()
		{
			for (int i = 0; i < this._bgImages.Length; i++)
			{
				Color color = this._bgImages[i].color;
				// Each background gets its own alpha, picked between 0.5 and 0.9. The RGB channels
				// are kept.
				color.a = UnityEngine.Random.Range(0.5f, 0.9f);
				this._bgImages[i].color = color;
			}
		}

		private void ShowNextImage()
		{
			if (this._currentImage != -1)
			{
				NGUITools.SetActive(this._images[this._currentImage], false);
			}
			// Int Random.Range excludes the upper bound, so with 3 images the index is 0, 1 or 2.
			// The same image can be picked again.
			this._currentImage = UnityEngine.Random.Range(0, this._images.Length);
			NGUITools.SetActive(this._images[this._currentImage], true);
		}

		private IEnumerator UpdateMessage()
		{
			this._labelIndicatorLoading.text = string.Empty;
			// The loop ends once the view stops showing. The text goes from empty to ".", "..",
			// "..." and clears on the fourth tick, so one cycle lasts four seconds.
			while (this.Showed)
			{
				yield return new WaitForSeconds(1f);
				this._labelIndicatorLoading.text += ".";
				if (this._labelIndicatorLoading.text.Length > 3)
				{
					this._labelIndicatorLoading.text = string.Empty;
				}
			}
			yield break;
		}

		private int GetBirdSide(LoadingPhraseModel phrase)
		{
			// AD phrases always get side 1. Others get 0 or 1, because the int range excludes 2.
			// This matches LoadingImage.Show, where 0 is the left bird.
			if (phrase.Category == LoadingPhraseModel.PhraseCategory.AD)
			{
				return 1;
			}
			return UnityEngine.Random.Range(0, 2);
		}
	}
}
