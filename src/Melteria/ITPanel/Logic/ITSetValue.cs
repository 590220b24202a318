/*
 * Base class for entries that edit a value in a text field. Init wires the view's apply button to
 * OnApplyNewValue and its reset button to ResetValue, sets the label and the input validation, and
 * then lets the view bind its buttons. Subclasses parse the applied string and can mark it valid
 * or invalid, refresh the group, or close the panel through ITPanelController.
 */
using UnityEngine;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
	public abstract class ITSetValue : IITItem
	{
		protected ITSetValueView _view;

		protected abstract UIInput.Validation InputMode{ get; }

		protected abstract string ResetValue{ get;}
		#region IITItem implementation

		public virtual System.Type ViewType
		{
			get
			{
				return typeof(ITSetValueView);
			}
		}

		protected string Label{ get; set;}

		public abstract bool IsAvaliable{ get; }

		public virtual void Init(IITView view)
		{
			_view = view as ITSetValueView;
			if(_view != null)
			{
				_view.SetApplyValue(OnApplyNewValue);
				_view.SetReset(OnResetValue);
				_view.SetLabel(Label);
				_view.SetValidationMode(InputMode);
				_view.Init();
			}
		}

		public virtual void Dispose()
		{
			
		}

		/// <summary>
		/// Each time the group is shown, the field is refilled with ResetValue and any unapplied
		/// text is discarded.
		/// </summary>
		public virtual void OnShow()
		{
			OnResetValue();
		}


		#endregion


		protected abstract void OnApplyNewValue (string value);

		/// <summary>
		/// Uses _view without a null check, so call it only after Init received an ITSetValueView.
		/// </summary>
		protected void SetStateCorrectValue(bool isCorrect)
		{
			_view.SetStateCorrectValue (isCorrect);
		}

		private void OnResetValue()
		{
			SetValue(ResetValue);
		}

		protected virtual void SetValue(string value)
		{
			_view.SetValue (value);
		}

		protected void HideGroupView()
		{
			ITPanelController.Instance.Hide();
		}

		protected void UpdateGroupView()
		{
			ITPanelController.Instance.UpdateCurrentGroup();
		}
	}
}
