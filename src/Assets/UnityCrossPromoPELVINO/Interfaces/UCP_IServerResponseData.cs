/*
 * Server reply data: an id struct, a Facebook id, currency value and change, campaign descriptions
 * and buttons, and a merge-profile flag.
 */
using System.Collections.Generic;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.Common;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_IServerResponseData
    {
        StructIdFromServer IdFromServer { get; }

        string FacebookId { get; }
        
        /// <summary>
        /// CurrencyValue and CurrencyValueChanged are separate ints, so a reply can carry both a
        /// value and a change.
        /// </summary>
        int CurrencyValue { get; }
        
        IEnumerable<UCP_IAdCampaignDescription> AdCampaignDescriptions { get; }

        IEnumerable<UCP_IAdCampaignButton> EntityAdCampaignButtons { get; }

        int CurrencyValueChanged { get; }

        bool CanMergeProfile { get; }
        
        /// <summary>
        /// Declaring ToString on the interface adds nothing beyond object.ToString, so every
        /// implementing class already satisfies it.
        /// </summary>
        string ToString();
    }
}
