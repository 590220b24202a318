/*
 * Small helpers for the HTML library: a permission probe that reports whether registry and DNS
 * access are available, an exception type for web failures, and a dictionary lookup that yields a
 * default instead of throwing on a missing key.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;

namespace HtmlAgilityPack
{
  public class PermissionHelper : IPermissionHelper
  {
    public PermissionHelper()
    {
    }

    public bool GetIsRegistryAvailable()
    {
      // Asks the code access security policy whether unrestricted registry permission is granted.
      return SecurityManager.IsGranted((IPermission) new RegistryPermission(PermissionState.Unrestricted));
    }

    public bool GetIsDnsAvailable()
    {
      return false;
    }
  }

  public class HtmlWebException : Exception
  {
    public HtmlWebException(string message)
      : base(message)
    {
    }
  }

  internal static class Utilities
  {
    public static TValue GetDictionaryValueOrNull<TKey, TValue>(Dictionary<TKey, TValue> dict, TKey key) where TKey : class
    {
      // A missing key returns default(TValue), which is null for reference values and zero-like
      // for value types, so a stored default is indistinguishable from an absent key.
      if (dict.ContainsKey(key))
        return dict[key];
      else
        return default(TValue);
    }
  }
}
