/*
 * Creates and owns a fixed set of temporary items keyed by string id, each an ITemporaryItem type,
 * and routes add-time and remove requests to them. Initialize builds the registry, so lookups and
 * add or remove calls find nothing before it runs. Unknown ids are logged as errors rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Events;
using BubbleBirds5.Model.Permanents;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.GlobalEvents;

namespace BubbleBirds5.TemporaryItems.Logic
{
    public class TemporaryItemsController : PermanentSingleton<TemporaryItemsController>
    {
        /// <summary>
        /// Holds one item per id; CreateItem throws on a second registration of the same id.
        /// </summary>
        private readonly Dictionary<string, ITemporaryItem> _existTemporaryItem = new Dictionary<string, ITemporaryItem>();

        private void RegisterTemporaryElement()
        {
            CreateItem<SightTemporary>(PermanentType.ExtendAimer.ToString());
            CreateItem<LiveTemporary>(PermanentType.UnlimLives.ToString());
            CreateItem<ExtraMovesTemporary>(PermanentType.SuperBird.ToString());
            CreateItem<StarterPackTemporary>("StarterPack");
            CreateItem<PurchasePackTemporary>("PurchasePack");
            CreateItem<BuyExtraMovesTemporary>("buyExtraMovesTimer");
            // The bonus location's open time and the wait before the next one (BonusLocationController).
            CreateItem<TemporaryItemBase>("BLEnd");
            CreateItem<TemporaryItemBase>("BLNextLocation");
        }

        /// <summary>
        /// A second Initialize throws, because every id would be created again.
        /// </summary>
        public void Initialize(Action onComplete)
        {
            RegisterTemporaryElement();
            SubscribeOnEvents();
            if (onComplete != null)
            {
                onComplete();
            }
        }

        public override void Dispose()
        {
            UnsubscribeFromEvents();
            base.Dispose();
        }

        public ITemporaryItem GetItem(string id)
        {
            // Returns null for an unknown id instead of throwing.
            return !_existTemporaryItem.ContainsKey(id) ? null : _existTemporaryItem[id];
        }

        public void AddTemporaryItem(string id, int seconds)
        {
            AddTemporaryItem(id, TimeSpan.FromSeconds(seconds));
        }

        public void AddTemporaryItem(string id, TimeSpan timer)
        {
            if (_existTemporaryItem.ContainsKey(id))
            {
                // The item forwards to the timer controller, which adds the time to an existing
                // expiry rather than replacing it.
                _existTemporaryItem[id].AddTimer(timer);
            }
            else
            {
                Debug.LogError(string.Format("Temporary items {0} no exist!!!", id));
            }
        }

        public void RemoveTemporaryItem(string id)
        {
            if (_existTemporaryItem.ContainsKey(id))
            {
                // The item stays registered here; its Remove unhooks its listeners and drops its
                // timer.
                _existTemporaryItem[id].Remove();
            }
            else
            {
                Debug.LogError(string.Format("Temporary items {0} no exist!!!", id));
            }
        }

        private void SubscribeOnEvents()
        {
            GEvents.AddListener<GE_TemporaryItem.ChangeStateActiveItem>(OnUpdateActiveTemporaryItem);
        }

        private void UnsubscribeFromEvents()
        {
            GEvents.RemoveListener<GE_TemporaryItem.ChangeStateActiveItem>(OnUpdateActiveTemporaryItem);
        }

        private void OnUpdateActiveTemporaryItem(GE_TemporaryItem.ChangeStateActiveItem data)
        {
        }

        private void CreateItem<T>(string id) where T : ITemporaryItem
        {
            if (!_existTemporaryItem.ContainsKey(id))
            {
                // Activator.CreateInstance<T> requires a public parameterless constructor on T;
                // Initialize runs before the item is stored, so an Initialize that throws leaves
                // the id unregistered.
                ITemporaryItem item = Activator.CreateInstance<T>();
                item.Initialize(id);

                _existTemporaryItem.Add(id, item);
            }
            else
            {
                throw new Exception("Double ID temporary item");
            }
        }
    }
}
