/*
 * Downloads ad content for all campaigns or for given descriptions or buttons, converts file paths
 * to textures with a success out flag, and clears the cache. It exposes the window URI, button
 * textures keyed by string, a settable path builder, a busy flag and a Changed event.
 */
using System;
using System.Collections.Generic;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers;
using UnityEngine;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_IAdContentManager
    {    
        List<Texture2D> ConvertToTextures2D(List<string> paths, out bool isSuccessConvertion);
        string CrossPromoWindowURI { get; }
        Dictionary<string, Texture2D> CampaignButtonsTextures { get; }
        UCP_IFolderAndPathStructureBuilder PathBuilder { get; set; }
        void DownloadContent();
        void DownloadContent(List<UCP_IAdCampaignDescription> adCampaignDescriptions);
        void DownloadContent(List<UCP_IAdCampaignButton> adCampaignButtons);
        bool IsBusy { get; }
        void ClearCache();

        event EventHandler<UCP_DownloadEventArgsGeneric<object>> Changed;
    }
}
