/*
 * A panel item that holds other items and opens them as a group: clicking its view asks the panel
 * controller singleton to show this group. Availability comes from an optional condition, and
 * disposing the group disposes its children.
 */
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.View;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Melteria.ITPanel.Logic
{
    public class ITGroup : IITItem
    {
        private ITGroupView _view;

        /// <summary>
        /// Optional; when null, the group counts as always available.
        /// </summary>
        private Func<bool> _avaliableCondition;

        private string _id = string.Empty;
        private string _label = string.Empty;

        public ITGroup(string label)
        {
            _label = label;
        }

        public ITGroup(string label, Func<bool> avaliableCondition)
        {
            _label              = label;
            _avaliableCondition = avaliableCondition;
        }
        


        /// <summary>
        /// Returns the live list, so callers can change the group's contents directly.
        /// </summary>
        public List<IITItem> Items
        {
            get { return _ITItems; }
        }

        private List<IITItem> _ITItems = new List<IITItem>();

        public bool IsAvaliable
        {
            get
            {
                if (_avaliableCondition == null)
                    return true;

                return _avaliableCondition();
            }
        }

        public Type ViewType
        {
            get { return typeof(ITGroupView); }
        }

        public void Init(IITView view)
        {
            _view = view as ITGroupView;

            if(_view != null)
            {
                _view.SetParams(OnClick, _label);
            }
        }

        public void Dispose()
        {
            // Only children whose IsAvaliable is true at this moment are disposed; the others are
            // skipped.
            foreach (var item in _ITItems)
            {
                if (item.IsAvaliable)
                    item.Dispose();
            }
        }

        public void AddItem(IITItem item)
        {
            // There is no duplicate check: adding the same item twice stores it twice, and Dispose
            // would then reach it twice.
            _ITItems.Add(item);
        }

        public void OnShow()
        {
        }

        private void OnClick()
        {
            Singleton<ITPanelController>.Instance.Show(this);
        }
    }
}
