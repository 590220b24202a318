/*
 * Base class for toggle items in the panel: Init pushes the subclass's initial value and label
 * into a checkbox view and routes later toggles to the subclass's OnChangeValue. Subclasses supply
 * the initial value, availability and change handling, and HideGroupView closes the panel through
 * its controller.
 */
using System;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
    public abstract class ITCheckbox : IITItem
    {
        protected ITCheckboxView _view;

        protected abstract bool InitValue { get; }
        protected virtual  string Label { get; set; }
        
        public abstract bool IsAvaliable { get; }
        private bool _value;

        public virtual Type ViewType
        {
            get { return typeof(ITCheckboxView); }
        }

        protected abstract void OnChangeValue(bool val);

        public virtual void Init(IITView view)
        {
            _view = view as ITCheckboxView;

            if (_view != null)
            {
                _view.Value = InitValue;
                _view.SetLabel(Label);
                // Registered after Value is set, so the initial assignment is not routed to
                // OnChangeValue through this callback.
                _view.SetChangeCallback(OnChangeValue);
            }
        }

        public virtual void Dispose()
        {
        }

        public virtual void OnShow()
        {
        }
        
        protected void HideGroupView()
        {
            Singleton<ITPanelController>.Instance.Hide();
        }
    }
}
