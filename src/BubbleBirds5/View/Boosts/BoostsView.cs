/*
 * Presents a fixed set of boost items in an NGUI table and tracks which ones are selected.
 * SetBoosts fills the items from a level's available boosts and a component holding boost counts.
 * Item clicks and plus clicks are forwarded as events only while the view is enabled. Item events
 * are subscribed in Awake and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.Level;
using CalveVel.Profile;
using UnityEngine;

namespace BubbleBirds5.View.Boosts
{
    public class BoostsView : MonoBehaviour
    {
        [SerializeField]
        private UITable _itemsTable;
        
        [SerializeField]
        private List<BoostViewItem> _items;

	    /// <summary>
	    /// Kept without duplicates: an item is added when it reports selected and removed when it
	    /// reports unselected.
	    /// </summary>
	    private List<BoostViewItem> _selectedItems;

	    public event Action<BoostViewItem> ItemClicked;
	    public event Action<BoostViewItem> PlusClicked;

	    /// <summary>
	    /// Until the first selection change this returns a new empty list each time, so changes
	    /// made to it then are not kept.
	    /// </summary>
	    public List<BoostViewItem> SelectedItems
	    {
	        get
	        {
	            if (_selectedItems == null)
	            {
	                return new List<BoostViewItem>();
	            }
	            return _selectedItems;
	        }
	    }

	    /// <summary>
	    /// Pushes the flag to every item as well as gating the click and plus events forwarded from
	    /// this view.
	    /// </summary>
	    public bool Enabled
	    {
	        get { return _enabled; }
	        set
	        {
	            _enabled = value;
	            for (int i = 0; i < _items.Count; i++)
	            {
	                _items[i].Enabled = Enabled;
	            }
	        }
	    }

	    private BoostsComponent _boostsComponent;

	    private bool _enabled;

        private void Awake()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].ItemSelectedChanged += OnItemSelectedChanged;
				_items[i].ItemClicked += OnItemClicked;
				_items[i].PlusClicked += OnPlusClicked;
            }
        }

        private void OnItemSelectedChanged(BoostViewItem boostViewItem, bool b)
        {
            if (_selectedItems == null)
            {
                _selectedItems = new List<BoostViewItem>();
            }

            if (_selectedItems.Contains(boostViewItem) && !b)
            {
                _selectedItems.Remove(boostViewItem);
            }
            else if (!_selectedItems.Contains(boostViewItem))
            {
                if (b)
                {
                    _selectedItems.Add(boostViewItem);
                }
            }
        }

        private void OnPlusClicked(BoostViewItem powerUpViewItem)
        {
            if (Enabled)
            {
                if (PlusClicked != null)
                {
                    PlusClicked(powerUpViewItem);
                }
            }
        }

        private void OnItemClicked(BoostViewItem powerUpViewItem)
        {
            if (Enabled)
            {
                if (ItemClicked != null)
                {
                    ItemClicked(powerUpViewItem);
                }
            }
        }
	    
	    /// <summary>
	    /// Returns the first item whose boost has the given type, or null when none matches.
	    /// </summary>
	    public BoostViewItem GetItem(GameBoostType type)
	    {
	        return _items.Find(x => x.Boost.Type == type);
	    }

	    /// <summary>
	    /// Items are first all disabled, then matched to the boost types by position in the order
	    /// Enum.GetValues returns them (ascending by value). Types beyond the item count are
	    /// skipped. With a null level every item stays disabled and keeps its previous boost and
	    /// count.
	    /// </summary>
	    public void SetBoosts(LevelFileData level, BoostsComponent boostsComponent, bool resetBoosts = true)
	    {
	        if (resetBoosts)
	        {
	            ResetView();
	        }
	        _boostsComponent = boostsComponent;

	        int i;
	        for (i = 0; i < _items.Count; i++)
	        {
	            _items[i].Enabled = false;
	        }

	        i = 0;
	        foreach (GameBoostType type in Enum.GetValues(typeof(GameBoostType)))
	        {
	            if (i >= _items.Count)
	            {
	                break;
	            }

	            if (level != null)
	            {
	                _items[i].Visible = level.ContainsAvailibaleBoost(type);
	                // Unavailable types still get a fresh Boost of that type, so GetItem can find
	                // each item.
	                _items[i].Boost = level.ContainsAvailibaleBoost(type) ? level.GetAvailibaleBoost(type) : new Boost(type);
	                _items[i].Count = _boostsComponent.GetBoostCount(type);
                    _items[i].Enabled = level.ContainsAvailibaleBoost(type);
	            }

	            i++;
	        }

	        _itemsTable.Reposition();
			// Requests another layout pass on the next update, after the items' visibility changes
			// have taken effect.
			_itemsTable.repositionNow = true;
	    }

	    public void ResetView()
	    {
	        for (int i = 0; i < _items.Count; i++)
	        {
	            _items[i].Selected = false;
	        }
	        
	        // Items' Selected is set to false first; clearing the list afterwards removes any
	        // entries the item callbacks did not remove.
	        SelectedItems.Clear();
	    }

	    private void OnDestroy()
		{
			for (int i = 0; i < _items.Count; i++)
			{
				_items[i].ItemSelectedChanged -= OnItemSelectedChanged;
				_items[i].ItemClicked -= OnItemClicked;
				_items[i].PlusClicked -= OnPlusClicked;
			}

			// Clearing after unsubscribing leaves no item references held by the destroyed view.
			_items.Clear();
		}
    }
}
