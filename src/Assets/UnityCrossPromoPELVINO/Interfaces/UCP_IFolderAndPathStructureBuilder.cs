/*
 * Tracks where cross-promo content lives: a root path, path data per campaign and per campaign
 * button, remote URIs for both groups, and button textures keyed by string. Callers supply
 * descriptions and buttons through two setters, choose the active campaign by number, and store
 * one item or a batch per WebContentEnum kind. CampaignsReady and ButtonsReady report the state of
 * the two groups separately.
 */
using Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.WebContentInfrastructure;
using Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.WebContentInfrastructure.PathBuilders;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
	public interface UCP_IFolderAndPathStructureBuilder
	{
		string CrossPromoWindowURI {get;}
		/// <summary>
		/// Textures are keyed by a string, and the Dictionary allows only one texture per key.
		/// </summary>
		Dictionary<string, Texture2D> CampaignButtonsTextures {get;}
		ContentPathData RootPathData { get;}
		List<ContentPathData> CampaignsPathData {get;}
		List<ContentPathData> CampaignButtonsPathData {get;}

		/// <summary>
		/// Sets which campaign number GetActiveContentDirectory and the other per-campaign members
		/// refer to.
		/// </summary>
		void SetActiveCampaignNumber(int activeCampaignNumber);
		string GetActiveContentDirectory(WebContentEnum contentType);

		void SetCampaignsDescriptions(List<UCP_IAdCampaignDescription> campaignsDescriptions);
		void SetCampaignButtons(List<UCP_IAdCampaignButton> campaignButtons);
		/// <summary>
		/// These URI lists sit beside the two setters and are read-only here, so callers cannot
		/// replace them directly.
		/// </summary>
		List<string> CampaignsDescriptionsRemoteURIs { get; }
		List<string> CampaignButtonsRemoteURIs { get; }

		bool CampaignsReady {get;}
		bool ButtonsReady { get; }

		/// <summary>
		/// Stores one response under a number and a content id, unlike StoreMultipleContent, which
		/// handles a batch of download results.
		/// </summary>
		void StoreSingleContent(WebContentEnum contentType, UCP_Response response, int number, string contentId);

		/// <summary>
		/// The ClearCreateMode argument selects how the cache is cleared.
		/// </summary>
		void ClearCache (ClearCreateMode mode);
		List<ContentPathData> GetContentChildPathDatas(WebContentEnum contentType);
		/// <summary>
		/// Has the same signature as UCP_IFileManager.StoreMultipleContent, so an implementation
		/// can pass the call straight through.
		/// </summary>
		List<ContentPathData> StoreMultipleContent(WebContentEnum activeContentType, UCP_DownloadEventArgsGeneric<object> downloadEventArgs, out List<string> localPathes);
	}
}
