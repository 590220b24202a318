/*
 * Base for panel items shown as a dropdown popup. Init accepts the view only if it is an
 * ITPopupView, then hands it the change handler and the choice list and sets the title and value
 * labels from the subclass's abstract properties. The helper methods hide or refresh the panel
 * through the panel controller.
 */
using System;
using System.Collections.Generic;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.View;

namespace Melteria.ITPanel.Logic
{
    public abstract class ITPopup : IITItem
    {
        protected ITPopupView View;
        
        public virtual Type ViewType
        {
            get { return typeof(ITPopupView); }
        }

        public abstract bool IsAvaliable { get; }
        
        public virtual void Init(IITView view)
        {
            // If the view is of another type, View stays null and nothing is set up.
            View = view as ITPopupView;
            
            if (View != null)
            {
                View.SetParams(OnChangeValue, InitValue);
                View.SetTitleLabel(TitleLabelValue);
                View.SetValueLabel(ValueLabelValue);
            }
        }
        
        public virtual void Dispose()
        {
        }

        public virtual void OnShow()
        {
        }

        protected abstract string TitleLabelValue { get; }

        protected abstract string ValueLabelValue { get; }

        protected abstract List<string> InitValue { get; }
        
        protected void HideGroupView()
        {
            Singleton<ITPanelController>.Instance.Hide();
        }

        protected void UpdateGroupView()
        {
            Singleton<ITPanelController>.Instance.UpdateCurrentGroup();
        }

        protected abstract void OnChangeValue(string value);
    }
}
