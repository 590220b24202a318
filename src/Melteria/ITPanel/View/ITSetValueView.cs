/*
 * View for an editable value: a label, a text input, apply and reset buttons and a tinted input
 * background. The item stores its callbacks through SetApplyValue and SetReset, then calls Init to
 * bind the buttons. Apply passes the raw input text, and SetStateCorrectValue tints the background
 * to flag a value.
 */
using System;
using UnityEngine;

namespace Melteria.ITPanel.View
{
	public class ITSetValueView :IITView
	{
		[SerializeField]
		private UILabel _label;

		[SerializeField]
		private UIInput _input;

		[SerializeField]
		private UIButton _btnApply;

		[SerializeField]
		private UIButton _btnReset;

		[SerializeField]
		private UISprite _backInput;

		private Action _onClick;

		private Action<string> _onApplyNewValue;

		private Action _onReset;

		/// <summary>
		/// Clearing before adding lets Init run on every reuse of the view without stacking
		/// handlers.
		/// </summary>
		public void Init()
		{			
			_btnApply.onClick.Clear();
			_btnApply.onClick.Add (new EventDelegate(OnApplyClick));
			_btnReset.onClick.Clear();
			_btnReset.onClick.Add (new EventDelegate(OnResetClick));
		}

		public void SetLabel(string label)
		{
			_label.text = label;
		}

		public void SetApplyValue(Action<string> onApplyNewValue)
		{
			_onApplyNewValue = onApplyNewValue;
		}

		public void SetReset(Action onReset)
		{
			_onReset = onReset;
		}

		public void SetValue(string value)
		{
			_input.value = value;
		}

		/// <summary>
		/// Defaults to integer validation when called without an argument; ITSetValue always passes
		/// its InputMode.
		/// </summary>
		public void SetValidationMode(UIInput.Validation mode = UIInput.Validation.Integer)
		{
			_input.validation = mode;
		}

		public void SetStateCorrectValue(bool isCorrect)
		{
			_backInput.color = isCorrect ? _clCorrect : _clNoCorrect;
		}

		private Color _clCorrect = Color.white;
		/// <summary>
		/// A pale red tint, RGB 1, 0.8, 0.8, marks a rejected value, and white marks an accepted
		/// one.
		/// </summary>
		private Color _clNoCorrect = new Color(1f, 0.8f, 0.8f, 1f);

		private void OnApplyClick()
		{
			// The null check lets a button be pressed before its callback is set without throwing.
			if(_onApplyNewValue != null)
			{
				_onApplyNewValue(_input.value);
			}
		}

		private void OnResetClick()
		{
			if(_onReset != null)
			{
				_onReset();
			}
		}
	}
}
