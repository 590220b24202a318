/*
 * Keeps a lookup table linking each permanent upgrade's PermanentType to its reward type, store
 * SKU key and string id, and answers purchase and activity questions through it. Reward types and
 * ids are converted to PermanentType through the table, then checked or stored in the current
 * profile's Permanents component. Temporary permanents live in TemporaryItemsController keyed by
 * the enum name, and IsActive counts either a purchase or an active temporary item. The table is
 * filled in Init, so lookups made before Init find nothing and report PermanentType.none.
 */
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.TemporaryItems.Logic;
using System;
using BubbleBirds5.Controller.Shop;
using UnityEngine;

using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Controller.Permanents
{
    public class PermanentController : PermanentSingleton<PermanentController>
    {
        /// <summary>
        /// One table row; the same upgrade can be found from its reward type, its SKU key or its
        /// id.
        /// </summary>
        public class ConvertInfoType
        {
            public PermanentType permanentType;
            public TypeReward rewardType;
            public string keySku;
            public string idPermanent;
        }

        private System.Collections.Generic.List<ConvertInfoType> convertData = new System.Collections.Generic.List<ConvertInfoType>();
        /// <summary>
        /// Returns the live list, not a copy, so changes made by a caller alter every later lookup.
        /// </summary>
        public System.Collections.Generic.List<ConvertInfoType> DataAllPermanent {
            get {
                return convertData;
            }
        }
        public override void Init()
        {
            // The table is filled before the base Init runs.
            InitCompression();

            base.Init();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public ITemporaryItem GetTemporaryItem(PermanentType type)
        {
            // Temporary items are keyed by the enum name, e.g. "NoAds", the same id
            // AddTemporaryPermanent stores them under.
            return TemporaryItemsController.Instance.GetItem(type.ToString());
        }

        public bool IsPurchase(string type)
        {
            // An unknown id logs an error and is checked as PermanentType.none.
            return Controller.ProfileController.Instance.Current.Permanents.IsPurchase(ConvertToPermanent(type));
        }

        public bool IsPurchase(TypeReward type)
        {
            // IsPermanent runs first, so an unknown reward type returns false without the
            // conversion error log.
            return IsPermanent(type) && Controller.ProfileController.Instance.Current.Permanents.IsPurchase(ConvertToPermanent(type));
        }

        public bool IsPurchase(PermanentType type)
        {
            // Only this overload guards against a missing current profile; the string and reward
            // overloads read it directly.
            return Controller.ProfileController.Instance.Current != null && 
                   Controller.ProfileController.Instance.Current.Permanents.IsPurchase(type);
        }

        public bool IsActive(PermanentType type)
        {
            bool isActive = IsPurchase(type) || IsTemporaryPermanent(type);
            return isActive;
        }

        public bool IsTemporaryPermanent(PermanentType type)
        {
            ITemporaryItem item = TemporaryItemsController.Instance.GetItem(type.ToString());
            return (item != null && item.IsActive);
        }

        public void AddTemporaryPermanent(TypeReward typePermanentReward, TimeSpan timer)
        {
            if (IsPermanent(typePermanentReward))
            {
                AddTemporaryPermanent(ConvertToPermanent(typePermanentReward), timer);
            }
            else
            {
                // Reward types absent from the table are only logged; no item is added.
                Debug.LogError("Error apply permanent");
            }
        }

        public void AddTemporaryPermanent(PermanentType typePermanent, TimeSpan timer)
        {
            AddTemporaryPermanent(typePermanent.ToString(), timer);
        }

        public void AddTemporaryPermanent(string idPermanent, TimeSpan timer)
        {
            // A zero or negative duration adds nothing.
            if (timer.TotalSeconds > 0)
            {
                TemporaryItemsController.Instance.AddTemporaryItem(idPermanent, timer);
            }
        }

        public void GivePermanent(TypeReward typePermanentReward)
        {
            if (IsPermanent(typePermanentReward))
            {
                GivePermanent(ConvertToPermanent(typePermanentReward));
            }
            else
            {
                Debug.LogError("Error apply permanent");
            }
        }

        public void GivePermanent(PermanentType typePermanent)
        {
            PermanentSingleton<ProfileController>.Instance.Current.Permanents.SetPurchaseStatePermanent(typePermanent, true);
        }

        public void GivePermanent(string idPermanent)
        {
            // The id is passed to the profile as given, without conversion through the table.
            PermanentSingleton<ProfileController>.Instance.Current.Permanents.SetPurchaseStatePermanent(idPermanent, true);
        }

        public PermanentType ConvertToPermanent(TypeReward type)
        {
            // Find returns the first matching row; with no match the error is logged and
            // PermanentType.none is returned.
            ConvertInfoType data = convertData.Find((ConvertInfoType val) => {
                return val.rewardType == type;
            });
            if (data != null)
            {
                return data.permanentType;
            }
            Debug.LogError("Dont convert " + type + " to permanent");
            return PermanentType.none;
        }

        public PermanentType ConvertToPermanent(string id)
        {
            ConvertInfoType data = convertData.Find((ConvertInfoType val) => {
                // A key matches either the SKU or the enum-name id, so "noads" and "NoAds" both
                // give PermanentType.NoAds; string == is case-sensitive, so "NOADS" matches
                // neither.
                return val.keySku == id || val.idPermanent == id;
            });
            if (data != null)
            {
                return data.permanentType;
            }
            Debug.LogError("Dont convert " + id + " to permanent");
            return PermanentType.none;
        }

        public bool IsPermanent(string idCheck)
        {
            // Same matching as ConvertToPermanent(string) but without the error log, so callers
            // can test an id first.
            ConvertInfoType data = convertData.Find((ConvertInfoType val) => {
                return val.keySku == idCheck || val.idPermanent == idCheck;
            });
            return (data != null);
        }

        public bool IsPermanent(TypeReward typeCheck)
        {
            ConvertInfoType data = convertData.Find((ConvertInfoType val) => {
                return val.rewardType == typeCheck;
            });
            return (data != null);
        }

        private void InitCompression()
        {
            // Clearing first keeps repeated Init calls from adding duplicate rows. Four upgrades
            // are registered, and each idPermanent is the enum name of its PermanentType.
            convertData.Clear();
            convertData.Add(new ConvertInfoType() { permanentType = PermanentType.ExtendAimer, rewardType = TypeReward.PermanentAim, idPermanent = PermanentType.ExtendAimer.ToString(), keySku = "fullaim" });
            convertData.Add(new ConvertInfoType() { permanentType = PermanentType.NoAds, rewardType = TypeReward.PermanentNoAds, idPermanent = PermanentType.NoAds.ToString(), keySku = "noads" });
            convertData.Add(new ConvertInfoType() { permanentType = PermanentType.SuperBird, rewardType = TypeReward.PermanentBird, idPermanent = PermanentType.SuperBird.ToString(), keySku = "superbird" });
            convertData.Add(new ConvertInfoType() { permanentType = PermanentType.UnlimLives, rewardType = TypeReward.PermanentLives, idPermanent = PermanentType.UnlimLives.ToString(), keySku = "unlimlives" });
        }
    }
}
