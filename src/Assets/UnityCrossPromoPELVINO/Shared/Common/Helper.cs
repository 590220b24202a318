using System.Collections.Generic;
using Assets.SyleLin.Infrastructure.Shared;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using UnityEngine;

namespace Assets.UnityCrossPromoPELVINO.Shared.Common
{
    /// <summary>
    /// Argument checks of the cross-promo services: each throws UnityException with the message given.
    /// </summary>
    public static class Helper
    {
        public static void VerifyDependencies(UCP_IClientDependenciesDynamic dependenciesDynamic,
          UCP_IClientDependenciesStatic dependencies, UCP_IClientIO clientIO)
        {
            if (dependenciesDynamic == null || dependencies == null || clientIO == null)
            {
                throw new UnityException(UCP_ErrorMessages.ErrorDependenciesAreNull);
            }
        }

        /// <summary>
        /// A null or empty list has nothing to download.
        /// </summary>
        public static void VerifyListContentDetails<T>(List<T> details, string errorMessage)
        {
            if (details == null || details.Count == 0)
            {
                throw new UnityException(errorMessage);
            }
        }
    }
}
