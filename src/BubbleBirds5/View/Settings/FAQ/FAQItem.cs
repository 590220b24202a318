/*
 * A question-and-answer entry that expands or collapses when its background is clicked, resizing
 * the background to fit. Setting Type shows or hides the answer label and adjusts the background
 * height. Setting Type, Question or Answer raises Changed with the item and its Index, so a
 * listener can lay the items out again. ExecuteInEditMode makes Awake run in the editor as well.
 */
using UnityEngine;
using System;

namespace BubbleBirds5.View.Settings.FAQ
{
	[ExecuteInEditMode]
	public class FAQItem : MonoBehaviour
	{
		public enum ViewType
		{
			Collapse,
			Normal
		}

		public event Action<FAQItem, int> Changed;

		[SerializeField]
		private UILabel _questionLabel;
		[SerializeField]
		private UILabel _answerLabel;
		[SerializeField]
		private UISprite _background;
		[SerializeField]
		private float _heightNormalOffset = 25;
		[SerializeField]
		private float _heightCollapseOffset = 25;

		private int _index;
		private string _question;
		private string _answer;
		private ViewType _viewType;
		
		public int Index
		{
			get
			{
				return _index;
			}
			set
			{
				_index = value;
			}
		}

		public string Question
		{
			get
			{
				return _question;
			}
			set
			{
				_question = value;
				ApplyProperties();
			}
		}

		public string Answer
		{
			get
			{
				return _answer;
			}
			set
			{
				_answer = value;
				ApplyProperties();
			}
		}

		public ViewType Type
		{
			get
			{
				return _viewType;
			}
			set
			{
				_viewType = value;
				
				if (Type == ViewType.Normal)
				{
					ShowAnswer();
				}
				else
				{
					HideAnswer();
				}

				if (Changed != null)
				{
					Changed(this, Index);
				}
			}
		}

		[ContextMenu("Rename")]
		private void Rename()
		{
			_background.name = "Back_item_faq";
		}

		private void ShowAnswer()
		{
			if (!_answerLabel.gameObject.activeSelf)
			{
				NGUITools.SetActive(_answerLabel.cachedGameObject, true);
				// Expanding adds the answer's measured height plus _heightNormalOffset to the
				// current height; the activeSelf check keeps a repeated call from adding it twice.
				_background.height += (int)(NGUIMath.CalculateRelativeWidgetBounds(_answerLabel.transform).size.y + _heightNormalOffset);
			}
		}

		public void HideAnswer()
		{
			if (_answerLabel.gameObject.activeSelf)
			{
				NGUITools.SetActive(_answerLabel.cachedGameObject, false);
				// Collapsing recomputes the height from scratch: the question's distance from its
				// parent's origin, plus its height and _heightCollapseOffset. For example, y of
				// -20, height 30 and offset 25 give 75.
				_background.height = (int)(Mathf.Abs(_questionLabel.cachedTransform.localPosition.y) + _heightCollapseOffset + _questionLabel.height);
			}
		}

		private void ApplyProperties()
		{
			// Formatting with "{0}" turns a null question into an empty string.
			_questionLabel.text = string.Format("{0}", Question);
			_answerLabel.text = Answer;
			if (Changed != null)
			{
				Changed(this, Index);
			}
		}

		private void Awake()
		{
			UIEventListener.Get(_background.cachedGameObject).onClick += ItemOnClick;
		}

		private void ItemOnClick (GameObject go)
		{
			// A click toggles between Normal and Collapse, and the Type setter then resizes the
			// item and raises Changed.
			Type = Type == ViewType.Normal ? ViewType.Collapse : ViewType.Normal;
		}
	}
}
