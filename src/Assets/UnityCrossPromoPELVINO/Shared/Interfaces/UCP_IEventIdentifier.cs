/*
 * Payload for plugin events: currency count and change, campaign URI and id, authorization and
 * button state, button textures, and campaign descriptions.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Common;
using System.Collections.Generic;

namespace Assets.UnityCrossPromoPELVINO.Shared.Interfaces
{
    public interface UCP_IEventIdentifier
    {
        int CurrencyCount { get; }

        /// <summary>
        /// CurrencyCountChanged is a separate int from CurrencyCount, so a listener gets both the
        /// value and the change.
        /// </summary>
        int CurrencyCountChanged { get; }

        string CampaignUri { get; }

        string CampaignId { get; }

        bool Authorized { get; }

        bool UcpButtonState { get; }

        StructUcpButtonTextures UcpButtonTextures { get; }

        List<UCP_IAdCampaignDescription> AdCampaignDescriptions { get; }

        List<StructUcpButtonTextures> ButtonsTextures { get; }
    }
}
