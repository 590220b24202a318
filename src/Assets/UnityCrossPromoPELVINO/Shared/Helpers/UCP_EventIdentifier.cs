/*
 * The two constructors differ only in whether the campaign address and ID are filled in. Every
 * other member keeps its default until it is set through its public setter.
 */
using System.Collections.Generic;
using Assets.UnityCrossPromoPELVINO.Shared.Common;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;

namespace Assets.UnityCrossPromoPELVINO.Shared.Helpers
{
    /// <summary>
    /// Payload of a plugin event: a campaign page to open, or the state and icon of the button.
    /// </summary>
    public class UCP_EventIdentifier : UCP_IEventIdentifier
    {
        /// <summary>
        /// Leaves every member at its default: zero counts, false flags, null strings and lists,
        /// and a button-textures struct whose texture is null.
        /// </summary>
        public UCP_EventIdentifier()
        {
        }

        public UCP_EventIdentifier(string campaignUri, string campaignId)
        {
            CampaignUri = campaignUri;
            CampaignId = campaignId;
        }

        public int CurrencyCount { get; set; }
        public int CurrencyCountChanged { get; set; }
        public string CampaignUri { get; set; }
        public string CampaignId { get; set; }
        public bool Authorized { get; set; }
        public bool UcpButtonState { get; set; }
        public StructUcpButtonTextures UcpButtonTextures { get; set; }
        public List<UCP_IAdCampaignDescription> AdCampaignDescriptions { get; set; }
        public List<StructUcpButtonTextures> ButtonsTextures { get; set; }
    }
}
