/*
 * Purchase pack group contract: Init reads JSON params, and setters supply specific offer data,
 * the last pack id, a timer and a state. Start takes a callback for OfferState changes, and Stop
 * ends the run. Both the group and its active pack are named by string ids.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.TemporaryItems.Logic;
using CalveVel.Profile;
using CalveVel.Model.Shop;

namespace BubbleBirds5.Offers.PurchasePack.Logic {
    public interface IPackGroup {
        string IdActivePack { get; }
        string IdGroup { get; }

        OfferState State { get; }
        int DurationTime { get; }
        Type TypeUI { get; }

        List<string> IdAddShopItems { get; }
        List<string> IdRemoveShopItems { get; }

        void Init(JSONObject groupParams);
        void SetSpecificData(ISpecificOfferDataBase data);
        void SetLastPack(string id);
        void SetTimer(ITemporaryItem timer);
        void SetState(OfferState state);

        bool CanActiveGroup();
        bool IsContainPack(string idPack);

        string GetNextIdPack();

        void Start(Action<OfferState> onChangeState);
        void Stop();
    }
}
