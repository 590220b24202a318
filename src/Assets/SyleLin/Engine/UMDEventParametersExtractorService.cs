/*
 * Turns an event's arguments into a name-to-value dictionary by reflection. The event type is
 * mapped to an interface, and that interface's properties decide which values are read from the
 * args object. Keys and enum values use the UMDOriginalName attribute's value when it is present
 * and non-empty, and fall back to the member name otherwise. The single-argument overload reads
 * the event type from the event and hands the same object, cast to the args interface, to the
 * two-argument overload. Null properties and empty arrays produce no entry, and an exception
 * during extraction returns whatever entries were added before it.
 */
using Assets.SyleLin.Const;
using Assets.SyleLin.Interfaces;
using Assets.SyleLin.Interfaces.StandartEvents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.SyleLin.Engine
{
    public static class UMDEventParametersExtractorService
    {
        /// <summary>
        /// The returned interface, not the concrete class of the args object, decides which
        /// parameters are extracted, so extra properties on the concrete class are never read.
        /// </summary>
        private static Type GetArgsSetTypeOfEventType(UMDDefaultEventTypes eventType)
        {
            switch(eventType)
            {
                case UMDDefaultEventTypes.AppClosedEvent: return typeof(IUMDAppClosedEventArgsSet);
                case UMDDefaultEventTypes.AppCurrencySpentEvent: return typeof(IUMDAppCurrencySpentEventArgsSet);
                case UMDDefaultEventTypes.AppLaunchedEvent: return typeof(IUMDAppLaunchedEventArgsSet);
                case UMDDefaultEventTypes.AppPausedEvent: return typeof(IUMDAppPausedEventArgsSet);
                case UMDDefaultEventTypes.AppProgressClosedEvent: return typeof(IUMDAppProgressClosedEventArgsSet);
                case UMDDefaultEventTypes.AppPurchaseEvent: return typeof(IUMDAppPurchaseEventArgsSet);
                case UMDDefaultEventTypes.AppPurchaseVerificationFailedEvent: return typeof(IUMDAppPurchaseVerificationFailedEventArgsSet);
                case UMDDefaultEventTypes.AppResumedEvent: return typeof(IUMDAppResumedEventArgsSet);
                case UMDDefaultEventTypes.AppStartLevelEvent: return typeof(IUMDAppStartLevelEventArgsSet);
                case UMDDefaultEventTypes.BannerPresentedEvent: return typeof(IUMDBannerPresentedEventArgsSet);
                case UMDDefaultEventTypes.BoostInfoPresentedEvent: return typeof(IUMDBoostInfoPresentedEventArgsSet);
                case UMDDefaultEventTypes.BoostUsedEvent: return typeof(IUMDBoostUsedEventArgsSet);
                case UMDDefaultEventTypes.CrosspromoJumpTimeAction: return typeof(IUMDCrosspromoJumpTimeActionArgsSet);
                case UMDDefaultEventTypes.CrosspromoSetup: return typeof(IUMDCrosspromoSetupArgsSet);
                case UMDDefaultEventTypes.CurrencyHSPurchaseEvent: return typeof(IUMDCurrencyHSPurchaseEventArgsSet);
                case UMDDefaultEventTypes.CurrencyPurchaseEvent: return typeof(IUMDCurrencyPurchaseEventArgsSet);
                case UMDDefaultEventTypes.ElementsMatchEvent: return typeof(IUMDElementsMatchEventArgsSet);
                case UMDDefaultEventTypes.EnergyPurchaseEQEvent: return typeof(IUMDEnergyPurchaseEQEventArgsSet);
                case UMDDefaultEventTypes.EnergyPurchaseEvent: return typeof(IUMDEnergyPurchaseEventArgsSet);
                case UMDDefaultEventTypes.FBLoginEvent: return typeof(IUMDFBLoginEventArgsSet);
                case UMDDefaultEventTypes.FacebookClickEvent: return typeof(IUMDFacebookClickEventArgsSet);
                case UMDDefaultEventTypes.FailedScreenCloseEvent: return typeof(IUMDFailedScreenCloseEventArgsSet);
                case UMDDefaultEventTypes.FailedScreenReplayEvent: return typeof(IUMDFailedScreenReplayEventArgsSet);
                case UMDDefaultEventTypes.FortuneWheelOpenEvent: return typeof(IUMDFortuneWheelOpenEventArgsSet);
                case UMDDefaultEventTypes.FortuneWheelSpinFreeEvent: return typeof(IUMDFortuneWheelSpinFreeEventArgsSet);
                case UMDDefaultEventTypes.FortuneWheelSpinPaidEvent: return typeof(IUMDFortuneWheelSpinPaidEventArgsSet);
                case UMDDefaultEventTypes.GearPurchaseEQEvent: return typeof(IUMDGearPurchaseEQEventArgsSet);
                case UMDDefaultEventTypes.HiddenTreasureDescriptionOpenedEvent: return typeof(IUMDHiddenTreasureDescriptionOpenedEventArgsSet);
                case UMDDefaultEventTypes.HiddenTreasureFoundEvent: return typeof(IUMDHiddenTreasureFoundEventArgsSet);
                case UMDDefaultEventTypes.HiddenTreasurePurchasedEvent: return typeof(IUMDHiddenTreasurePurchasedEventArgsSet);
                case UMDDefaultEventTypes.InAppPurchaseEvent: return typeof(IUMDInAppPurchaseEventArgsSet);
                case UMDDefaultEventTypes.InviteSentEvent: return typeof(IUMDInviteSentEventArgsSet);
                case UMDDefaultEventTypes.JewelCrazeEndEvent: return typeof(IUMDJewelCrazeEndEventArgsSet);
                case UMDDefaultEventTypes.LevelAttemptedEvent: return typeof(IUMDLevelAttemptedEventArgsSet);
                case UMDDefaultEventTypes.LevelFinishedEvent: return typeof(IUMDLevelFinishedEventArgsSet);
                case UMDDefaultEventTypes.LevelGroupPresentedEvent: return typeof(IUMDLevelGroupPresentedEventArgsSet);
                case UMDDefaultEventTypes.LevelInfoPresentedEvent: return typeof(IUMDLevelInfoPresentedEventArgsSet);
                case UMDDefaultEventTypes.LevelPopupCloseEvent: return typeof(IUMDLevelPopupCloseEventArgsSet);
                case UMDDefaultEventTypes.LevelPopupStartEvent: return typeof(IUMDLevelPopupStartEventArgsSet);
                case UMDDefaultEventTypes.LevelUpEvent: return typeof(IUMDLevelUpEventArgsSet);
                case UMDDefaultEventTypes.LoadingGameAttempted: return typeof(IUMDLoadingGameAttemptedArgsSet);
                case UMDDefaultEventTypes.PauseScreenCloseEvent: return typeof(IUMDPauseScreenCloseEventArgsSet);
                case UMDDefaultEventTypes.PauseScreenPlayEvent: return typeof(IUMDPauseScreenPlayEventArgsSet);
                case UMDDefaultEventTypes.PauseScreenPresentedEvent: return typeof(IUMDPauseScreenPresentedEventArgsSet);
                case UMDDefaultEventTypes.PauseScreenQuitEvent: return typeof(IUMDPauseScreenQuitEventArgsSet);
                case UMDDefaultEventTypes.PauseScreenReplayEvent: return typeof(IUMDPauseScreenReplayEventArgsSet);
                case UMDDefaultEventTypes.PauseScreenSettingsEvent: return typeof(IUMDPauseScreenSettingsEventArgsSet);
                case UMDDefaultEventTypes.PleaseReviewEvent: return typeof(IUMDPleaseReviewEventArgsSet);
                case UMDDefaultEventTypes.SessionTickEvent: return typeof(IUMDSessionTickEventArgsSet);
                case UMDDefaultEventTypes.SettingsClickEvent: return typeof(IUMDSettingsClickEventArgsSet);
                case UMDDefaultEventTypes.StoreOpenEvent: return typeof(IUMDStoreOpenEventArgsSet);
                case UMDDefaultEventTypes.TutorialEndEvent: return typeof(IUMDTutorialEndEventArgsSet);
                case UMDDefaultEventTypes.WinScreenReplayEvent: return typeof(IUMDWinScreenReplayEventArgsSet);
                case UMDDefaultEventTypes.iAPInfoPresentedEvent: return typeof(IUMDiAPInfoPresentedEventArgsSet);
            }
            // Reached for any event type without a case above; the null result makes
            // ExtractParameters return an empty dictionary.
            return null;
        }
        public static Dictionary<string, object> ExtractParameters(IUMDBaseEvent obj)
        {
            // The "as" cast yields null when the event does not also implement IUMDBaseEventArgs,
            // and the result is then an empty dictionary rather than an exception.
            return ExtractParameters(obj.EventType, obj as IUMDBaseEventArgs);
        }
        
        /// <summary>
        /// Gets a value's reported string by finding the enum field of the same name and reading
        /// its UMDOriginalName attribute. For example, a member carrying the attribute with value
        /// "level_up" gives "level_up", while a member without it, or with an empty value, gives
        /// its own name through ToString. A value with no named member, such as an integer cast to
        /// the enum, makes GetName return null so GetField throws; the caller's catch then ends
        /// extraction.
        /// </summary>
        static string ConvertEnum(object value)
        {
            var name = value.GetType();
            var fieldName = name.GetField(Enum.GetName(name, value));
            // GetCustomAttribute returns null when the field has no such attribute, which the null
            // check below handles.
            var originalAttr = ((UMDOriginalName)Attribute.GetCustomAttribute(fieldName, typeof(UMDOriginalName)));
            if(originalAttr != null && !String.IsNullOrEmpty(originalAttr.Value))
            {
                return originalAttr.Value;
            }
            return value.ToString();
        }

        public static Dictionary<string, object> ExtractParameters(UMDDefaultEventTypes eventType, IUMDBaseEventArgs obj)
        {
            // Always returned, even when empty, so callers never receive null.
            Dictionary<string, object> result = new Dictionary<string, object>();
            if(obj != null)
            {
                // The lookup uses eventType rather than the runtime type of obj. The args object
                // must therefore implement the returned interface, or GetValue throws and the
                // catch ends extraction with no entries.
                var setType = GetArgsSetTypeOfEventType(eventType);
                if(setType != null)
                {
                    try
                    {
                        // On an interface type this returns only the properties declared directly
                        // on it, not those of interfaces it inherits, so inherited parameters are
                        // not extracted.
                        var properties = setType.GetProperties();
                        foreach (var prop in properties)
                        {
                            var name = string.Empty;
                            // Attributes are read without inheritance, and only the first match is
                            // used.
                            var originalName = prop.GetCustomAttributes(typeof(UMDOriginalName), false);
                            if (originalName.Length > 0)
                            {
                                var originalNameAttr = originalName[0] as UMDOriginalName;
                                if (originalNameAttr != null)
                                {
                                    name = originalNameAttr.Value;
                                }
                            }
                            // Each key is the attribute value or else the property name. If two
                            // properties resolve to the same key, the later Add throws, and the
                            // catch stops the loop with the earlier entries kept.
                            if (string.IsNullOrEmpty(name)) name = prop.Name;
                            var val = prop.GetValue(obj, null);
                            // A null value adds no key at all, so consumers see a missing
                            // parameter rather than a null entry.
                            if (val == null) continue;
                            if(val is Enum)
                            {
                                // Single enum values are stored as strings, not as enum objects.
                                result.Add(name, ConvertEnum(val));
                            }
                            else if(val is Array)
                            {
                                var valArray = val as Array;
                                // Empty arrays are skipped like nulls, because there is no first
                                // element to inspect.
                                if (valArray.Length == 0) continue;
                                // Only the first element decides the path. An enum array of two
                                // values becomes a string array of two converted names. A mixed
                                // array whose first element is an enum sends every element through
                                // ConvertEnum, which throws for a non-enum element.
                                if(valArray.GetValue(0) is Enum)
                                {
                                    List<string> arrayResult = new List<string>();
                                    foreach (var subOriginalVal in valArray)
                                    {
                                        arrayResult.Add(ConvertEnum(subOriginalVal));
                                    }
                                    if(arrayResult.Count > 0)
                                    {
                                        result.Add(name, arrayResult.ToArray());
                                    }
                                }
                                else
                                {
                                    // Non-enum arrays are stored as the same array object, not as
                                    // a copy.
                                    result.Add(name, val);
                                }                                
                            }
                            else
                            {
                                // Any other non-null value, including strings and numbers, is
                                // stored unchanged.
                                result.Add(name, val);
                            }
                        }
                    }
                    catch(Exception)
                    {
                    }
                }
            }
        
            // Holds only the entries added before any exception, because the catch swallows the
            // error without clearing them.
            return result;
        }
    }
}
