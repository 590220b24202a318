/*
 * Base class for clickable panel items: Init binds the click handler and label to a button view,
 * and subclasses supply availability and the click action. Helpers let a subclass hide the panel
 * or refresh the current group through the panel controller singleton.
 */
using System;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
	public abstract class ITButton :IITItem
	{
		protected ITButtonView _view;

		protected virtual string Label { get; set; }

		public abstract bool IsAvaliable { get; }

		public virtual Type ViewType
		{
			get { return typeof(ITButtonView); }
		}

		public virtual void Init(IITView view)
		{
			// If the view is not an ITButtonView, _view stays null and no callback or label is
			// bound.
			_view = view as ITButtonView;

			if (_view != null)
			{
				_view.SetParams(OnClick);
				// Label is read here, so subclasses that set it in their constructor have it shown
				// at Init.
				_view.SetLabel(Label);
			}
		}

		public virtual void Dispose()
		{
		}

		public virtual void OnShow()
		{
		}

		protected abstract void OnClick();

		protected void HideGroupView()
		{
			Singleton<ITPanelController>.Instance.Hide();
		}
		
		protected void UpdateGroupView()
		{
			Singleton<ITPanelController>.Instance.UpdateCurrentGroup();
		}
	}
}
