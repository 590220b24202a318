using System;
using System.Collections.Generic;
using System.Linq;
using Assets.UnityCrossPromoPELVINO.Engine.DebugTools;
using Assets.SyleLin.Infrastructure.Shared;
using Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.WebContentInfrastructure.PathBuilders;
using Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.ContentLoaders;
using Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.Helper;
using Assets.UnityCrossPromoPELVINO.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.Common;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers;
using UnityEngine;

namespace Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent
{
  /// <summary>
  /// List manager for content promo advertisement content
  /// </summary>
  public class UCP_AdContentManager : UCP_IAdContentManager
  {
    private readonly UCP_IClientIO _clientIO;
    /// <summary>
    /// Set when any download starts; cleared when the download manager raises
    /// DownloadCompleted or when the root download call fails.
    /// </summary>
    private bool _isBusy;
    private readonly UCP_IWebContentLoader _downloadManager;

    /// <summary>
    /// Ctor
    /// </summary>    
    public UCP_AdContentManager(UCP_IClientDependenciesStatic dependencies, UCP_IClientDependenciesDynamic dependenciesesDynamic,
      UCP_IClientIO clientIO, UCP_ILogInOut authorizator)
    {      
      _clientIO = clientIO;      
      Assets.UnityCrossPromoPELVINO.Shared.Common.Helper.VerifyDependencies(dependenciesesDynamic, dependencies, clientIO);
      UCP_IUriHelper uriHelper = new UCP_UriHelper();
      PathBuilder =    new UCP_CrossPromoPathBuilder(dependencies, dependenciesesDynamic,  clientIO, authorizator,uriHelper);
      _downloadManager = new UCP_DownloadManager(uriHelper,_clientIO);

    }

    /// <summary>
    /// Is in BUSY State?
    /// </summary>

    public bool IsBusy {
      get { return _isBusy; }
    }

    /// <summary>
    /// Convert LIST of textures
    /// </summary>
    /// <param name="paths">destination root folder & file names of textures</param>    
    /// <param name="isSuccessConvertion">Result of convertion</param>
    /// <returns>Texture list</returns>
    public List<Texture2D> ConvertToTextures2D(List<string> paths, out bool isSuccessConvertion)
    {
      // All-or-nothing: any unreadable or undecodable file empties the list and reports failure.
      // An empty path list returns an empty list with success.
      var result = new List<Texture2D>();

      foreach (var path in paths)
      {
        try
        {
          var fileBytes = _clientIO.ReadAllBytes(path);
          // The 2x2 size is only a placeholder; LoadImage resizes the texture to the decoded
          // image.
          var texture = new Texture2D(2, 2);
          var isLoadOk = texture.LoadImage(fileBytes);

          if (!isLoadOk)
          {
            isSuccessConvertion = false;
            result.Clear();
            return result;
          }
   
          result.Add(texture);
        }
        catch (Exception)
        {
          isSuccessConvertion = false;
          result.Clear();
          return result;
        }       
      }
    
      isSuccessConvertion = true;

      return result;
    }

    /// <summary>
    /// uri of root htm content to show
    /// </summary>
    public string CrossPromoWindowURI {
      get { return PathBuilder.CrossPromoWindowURI; }
    }

    /// <summary>
    /// Campaigns images
    /// </summary>    
    public Dictionary<string, Texture2D> CampaignButtonsTextures
    {
      get { return PathBuilder.CampaignButtonsTextures; }
    }

    /// <summary>
    /// File & folder structure path builder
    /// </summary>
    public UCP_IFolderAndPathStructureBuilder PathBuilder { get; set; }

    /// <summary>
    /// Download All Content : 
    ///         1. CrossPromoWindowURI from root CP-url 
    ///         2. Campaigns
    ///         3. Buttons
    ///         Save to Root Folder
    /// </summary>   
    public void DownloadContent()
    {
      // Throws UnityException while another download is still running.
      CheckBusyState();

      _isBusy = true;    
      // Removing first keeps the callback attached exactly once. Repeated downloads would
      // otherwise stack handlers and fire Changed several times per completion. Removing a handler
      // that is not attached does nothing.
      UnsubscribeRootContentAnalyzer();
      // The root download rebuilds the cache folders in Create mode before anything is saved.
      PathBuilder.ClearCache(ClearCreateMode.Create);
      _downloadManager.Clear(WebContentEnum.Root);

      // Subscribes before the download starts, so a completion raised during the call is still
      // caught.
      _downloadManager.DownloadCompleted += CallBackRootContentAnalyzer;

      UCP_TaggedLoger.Log("Downloading CrossPromo window from uri: " + PathBuilder.RootPathData.ServerUri);

      try
      {
        _downloadManager.DownloadContent(PathBuilder, WebContentEnum.Root);
      }
      catch (Exception e)
      {
        // Errors are logged and not rethrown to the caller.
        UCP_TaggedLoger.Log("Error while downloading CP-window: " + e.Message);        
        UnsubscribeRootContentAnalyzer();
        _isBusy = false;
      }

      
    }

    /// <summary>
    /// Download List of Ad Campaign Description
    /// </summary>
    /// <param name="adCampaignDescriptions">LIST of promo banner descriptions</param>
    public void DownloadContent(List<UCP_IAdCampaignDescription> adCampaignDescriptions)
    {
      CheckBusyState();

      Assets.UnityCrossPromoPELVINO.Shared.Common.Helper.VerifyListContentDetails(adCampaignDescriptions, UCP_ErrorMessages.ErrorEmptyCampaignDescriptions);

      _isBusy = true;      
      UnsubscribeRootContentAnalyzer();

      _downloadManager.Clear(WebContentEnum.Campaign);

      _downloadManager.DownloadCompleted += CallBackRootContentAnalyzer;

      PathBuilder.SetCampaignsDescriptions(adCampaignDescriptions);
      _downloadManager.DownloadContent(PathBuilder, WebContentEnum.Campaign);
    }

    /// <summary>
    /// Download List of Ad Campaign Button Banner
    /// </summary>
    /// <param name="adCampaignButtons">LIST of Ad Campaign Button Banner</param>
    public void DownloadContent(List<UCP_IAdCampaignButton> adCampaignButtons)
    {
      CheckBusyState();

      Assets.UnityCrossPromoPELVINO.Shared.Common.Helper.VerifyListContentDetails(adCampaignButtons, UCP_ErrorMessages.ErrorEmptyCampaignButtons);
      _isBusy = true;      
      UnsubscribeRootContentAnalyzer();

      _downloadManager.Clear(WebContentEnum.Button);
      _downloadManager.DownloadCompleted += CallBackRootContentAnalyzer;
      PathBuilder.SetCampaignButtons(adCampaignButtons);
      _downloadManager.DownloadContent(PathBuilder, WebContentEnum.Button);
    }

    /// <summary>
    /// Delete cache folders
    /// </summary>
    public void ClearCache()
    {
      PathBuilder.ClearCache(ClearCreateMode.Clear);      
    }

    private void UnsubscribeRootContentAnalyzer()
    {
      _downloadManager.DownloadCompleted -= CallBackRootContentAnalyzer;
    }


    private void CheckBusyState()
    {
      if(_isBusy)
        throw new UnityException(UCP_ErrorMessages.ErrorContentManagerBusy);
    }

    /// <summary>
    /// Just change busy state and redirect event change in upper level
    /// </summary>    
    private void CallBackRootContentAnalyzer(object sender, UCP_DownloadEventArgsGeneric<object> e)
    {
      // Busy is cleared before listeners run, so a Changed handler can start the next download
      // without CheckBusyState throwing.
      _isBusy = false;
      OnChanged(e.EventType, e.SomeObject);
    }

    /// <summary>
    /// Event work
    /// </summary>
    public event EventHandler<UCP_DownloadEventArgsGeneric<object>> Changed;

    private void OnChanged(DownloadEventTypeEnum eventType, object someObject)
    {
      // A local copy keeps a listener that unsubscribes on another thread from nulling the event
      // between the check and the call.
      EventHandler<UCP_DownloadEventArgsGeneric<object>> handler = Changed;

      if (handler != null)
      {
        var e = new UCP_DownloadEventArgsGeneric<object> {EventType = eventType, SomeObject = someObject};
        handler(this, e);
      }
    }
   
  }

 
}
