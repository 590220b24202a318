/*
 * Declares the read-only settings for building an ad client: logging, Soomla, user id, app key,
 * consent flags, short name and the interstitial types to support.
 */
using System.Collections.Generic;
using Melteria.AdClient.Consts;

namespace Melteria.AdClient {
  public interface IAdClientParametersModel {

    bool EnableLogging { get; }

    bool EnableSoomla { get; }

    string UserId { get; }

    string ApplicationKey { get; }

    bool DataCollectionConsent { get; }

    bool DataCollectionConsentRequired { get; }

    /// <summary>
    /// Marked Obsolete, so any use of FlurryId produces a compiler warning.
    /// </summary>
    [System.Obsolete("FlurryId is deprecated")]
    string FlurryId { get; }

		string ShortName { get; }

    IEnumerable<AdType> SupportedInterstitials { get; }
    
  }
  
}
