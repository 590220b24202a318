/*
 * Dispatches client application events to handlers through a table keyed by event type, built once
 * in the constructor. DoWork throws for an event type missing from the table, and the
 * Client_Unknown entry throws as well. Level events pass their level number to the web content
 * banner manager, with Before placement on start and After on completion. Login, currency,
 * campaign and web content events go to the injected services, and only currency modification
 * reads its argument. Handlers that need data require a UCP_ApplicationEventIdentifier and throw
 * otherwise.
 */
using System;
using System.Collections.Generic;
using Assets.UnityCrossPromoPELVINO.Engine;
using Assets.SyleLin.Infrastructure.Shared;
using Assets.UnityCrossPromoPELVINO.Engine.DebugTools;
using Assets.UnityCrossPromoPELVINO.Engine.Requests;
using Assets.UnityCrossPromoPELVINO.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.Common;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using UnityEngine;

namespace Assets.UnityCrossPromoPELVINO.Infrastructure
{
  internal class UCP_ActionExecutor : UCP_IApplicationActionsExecutor
  {
    /// <summary>
    /// Maps each handled event type to a handler taking the raw event argument; filled by
    /// InitActionStorage and only read afterwards.
    /// </summary>
    private Dictionary<UCP_ClientAppEventEnum, Action<object>> _actionStorage;
    private readonly UCP_ILogInOut _authorizator;
    private readonly UCP_IServiceRequests _serviceRequests;
    private readonly UCP_IServiceCurrency _serviceCurrency;
    private readonly UCP_IAdContentManagerWrapper _adContentManagerWrapper;
    private readonly UCP_IWebContentBannerManager _webContentManager;

    public UCP_ActionExecutor(UCP_ILogInOut authorizator,
      UCP_IServiceRequests serviceRequests,
      UCP_IServiceCurrency serviceCurrency,
      UCP_IAdContentManagerWrapper adContentManagerWrapper,
      UCP_IWebContentBannerManager webContentManager)
    {
      _authorizator = authorizator;
      _serviceRequests = serviceRequests;
      _serviceCurrency = serviceCurrency;
      _adContentManagerWrapper = adContentManagerWrapper;
      _webContentManager = webContentManager;
      // The table must exist before DoWork is called, so it is built as the last step of
      // construction.
      InitActionStorage();
    }

    private void InitActionStorage()
    {
      _actionStorage = new Dictionary<UCP_ClientAppEventEnum, Action<object>>
      {
        { UCP_ClientAppEventEnum.Client_Unknown, DoErrorAction },
        { UCP_ClientAppEventEnum.Client_DoLevelCompleted, DoLevelComplete },
        { UCP_ClientAppEventEnum.Client_DoLevelStarted, DoLevelStart },
        { UCP_ClientAppEventEnum.Client_DoReadCampaign, DoReadCampaign },
        { UCP_ClientAppEventEnum.Client_DoLogin, DoLogin },
        { UCP_ClientAppEventEnum.Client_DoLogout, DoLogout },
        { UCP_ClientAppEventEnum.Client_DoGetCurrency, DoGetCurrency },
        { UCP_ClientAppEventEnum.Client_DoModifyCurrency, DoModifyCurrency },
        { UCP_ClientAppEventEnum.Client_DoSynchronizeCurrency, DoSynchronizeCurrency },
        { UCP_ClientAppEventEnum.Client_DoSynchronizeCurrencyInProgress, DoSynchronizeCurrencyInProgress },
        { UCP_ClientAppEventEnum.Client_DoGetAdCampaigns, DoGetAdCampaigns },
        { UCP_ClientAppEventEnum.Client_DoGetWebContent, DoGetWebContent },
      };
    }

    /// <summary>
    /// Looks the event type up and throws a UnityException if no handler is registered, then runs
    /// the handler with the event argument unchanged; handler exceptions reach the caller.
    /// </summary>
    public void DoWork(UCP_ClientAppEventEnum eventType, object eventIdentifier)
    {
      Action<object> action;
      var wasFound = _actionStorage.TryGetValue(eventType, out action);
      if (!(wasFound))
      {
        throw new UnityException(UCP_ErrorMessages.ErrorNoActionForEvent);
      }

      _actionStorage[eventType]
        .Invoke(eventIdentifier);
    }

    private void DoErrorAction(object obj)
    {
      throw new UnityException(UCP_ErrorMessages.ErrorNoActionForUnknownEvent);
    }

    /// <summary>
    /// Sends the completion through the service requests first, then logs and asks for a banner
    /// placed after the level, so the request has already run even if the banner check throws.
    /// </summary>
    private void DoLevelComplete(object obj)
    {
      var levelID = obj as UCP_ApplicationEventIdentifier;
      if (levelID == null)
      {
        throw new UnityException(UCP_ErrorMessages.ErrorNoValidApplicationEventIdentifier);
      }

      _serviceRequests.RunRequestLevelCompleted(levelID);

      UCP_TaggedLoger.Log("Level " + levelID.LevelNumber + " completed");
      _webContentManager.CheckBannersForShowing(UCP_AdCampaignLocationTypeEnum.After, levelID.LevelNumber);
    }

    /// <summary>
    /// Unlike completion, starting a level sends no request; it only logs and checks for a banner
    /// placed before the level.
    /// </summary>
    private void DoLevelStart(object obj)
    {
      var levelID = obj as UCP_ApplicationEventIdentifier;
      if (levelID == null)
      {
        throw new UnityException(UCP_ErrorMessages.ErrorNoValidApplicationEventIdentifier);
      }

      UCP_TaggedLoger.Log("Level " + levelID.LevelNumber + " started");
      _webContentManager.CheckBannersForShowing(UCP_AdCampaignLocationTypeEnum.Before, levelID.LevelNumber);
    }

    /// <summary>
    /// Registered so that Client_DoReadCampaign is dispatched without an exception, but it does
    /// nothing.
    /// </summary>
    private void DoReadCampaign(object obj)
    {
    }

    private void DoLogin(object obj)
    {
      _authorizator.Login();
    }

    private void DoLogout(object obj)
    {
      _authorizator.Logout();
    }

    private void DoGetCurrency(object obj)
    {
      _serviceCurrency.RunRequestGetCurrency();
    }

    private void DoModifyCurrency(object obj)
    {
      // Only CurrencyCount is read from the identifier and passed to ModifyCurrencyValue.
      var currencyIdentifier = obj as UCP_ApplicationEventIdentifier;
      if (currencyIdentifier == null)
      {
        throw new UnityException(UCP_ErrorMessages.ErrorNoValidApplicationEventIdentifier);
      }

      _serviceCurrency.ModifyCurrencyValue(currencyIdentifier.CurrencyCount);
    }

    private void DoSynchronizeCurrency(object obj)
    {
      _serviceCurrency.SynchronizeCurrency();
    }

    private void DoSynchronizeCurrencyInProgress(object obj)
    {
      _serviceCurrency.SynchronizeCurrencyInProgress();
    }

    private void DoGetAdCampaigns(object obj)
    {
      _serviceRequests.RunRequestGetAdCampaigns();
    }

    private void DoGetWebContent(object obj)
    {
      _adContentManagerWrapper.GetWebContent();
    }
  }
}
