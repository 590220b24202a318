/*
 * Folds one server change list into the per-pack change lists that the caller passes in. For each
 * pack named ContentPack_ListId in it, an Add entry is queued only if no stored file, queued Add
 * or queued Remove already has the same or a newer version. Remove entries override Adds that are
 * not newer, and Exclude entries drop such Adds without recording a removal. Every path gets the
 * platform prefix through its {0} placeholder, and every entry takes the change list's top-level
 * version, which also becomes the pack's content version.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using CalveVel.Download.Components;
using CalveVel.Download.Model;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.FileSystem.Model;

namespace CalveVel.Download
{
    public class ContentListMerger : IContentListMerger
    {
		/// <summary>
		/// Filled into each server path's {0} so keys match the ones the list manager builds.
		/// </summary>
		private string _platformPrefix;
	    private IFileVersionManager _versionManager;

		private readonly bool _enableLog;
	    private const string LogColor = "yellow";

	    public void Init(string platformPrefix, IFileVersionManager versionManager)
	    {
		    _platformPrefix = platformPrefix;
			_versionManager = versionManager;
	    }

        /// <summary>
        /// Changes the given lists in place and returns the same list object. Null entries and
        /// packs absent from the change list are left untouched, including their version.
        /// </summary>
        public List<IContentChangeList> MergeFileLists(JSONObject changeList, List<IContentChangeList> updateableLists)
        {
			if (_enableLog)
			{
				Debug.Log(string.Format("<color={0}>ContentListManager MergeFileLists({1})</color>", LogColor, changeList));
			}
			foreach (IContentChangeList item in updateableLists)
	        {
		        if (item == null)
			        continue;

		        string key = String.Format("ContentPack_{0}", item.ListId);
		        if (changeList.ContainsKey(key))
		        {
					// Read from the change list's root, so one version applies to every pack it
					// names.
					string version = changeList.GetString("version");

			        Version newVersion = new Version(version);
			        JSONObject itemObj = changeList.GetObject(key);
			        // A pack entry with only Exclude items is skipped entirely and keeps its
			        // version.
			        if (itemObj.ContainsKey("Add") ||
				        itemObj.ContainsKey("Remove"))
			        {
				        JSONObject items = item.GetList(ListType.Add, true);
				        JSONObject removeItems = item.GetList(ListType.Remove, true);
				        //if paths exists - merge lists
				        if (itemObj.ContainsKey("Add"))
				        {
					        JSONArray addItems = itemObj.GetArray("Add");
					        for (int j = 0, addLength = addItems.Length; j < addLength; j++)
					        {
						        string addData = String.Format(addItems[j].Str, _platformPrefix);
								Version itemVersion = GetStoredVersion(addData);
								// check if file exists already with same or newer version
								if (itemVersion != null && itemVersion.CompareTo(newVersion) >= 0)
								{
									if (_enableLog)
									{
										Debug.LogFormat("{0}: {1} - this (or newer) file exists already, skip", addData, version);
									}

									continue;
								}

							    // ADD list is checking - if ADD item exists - compare item version and new version

							    if (items.ContainsKey(addData) &&
								    new Version(items.GetString(addData)).CompareTo(newVersion) >= 0)
							    {
								    if (_enableLog)
								    {
									    Debug.LogFormat("{0}: {1} - this (or newer) file exists in ADD list already, skip", addData, version);
								    }
								    continue;
							    }

								// REMOVE list is checking - if REMOVE item exists - compare item version and new version

								if (removeItems.ContainsKey(addData))
								{
									// A Remove at the same or a newer version wins. An older
									// Remove is dropped; for example, a Remove at 1.1.0 followed
									// by an Add at 1.2.0 leaves only the Add.
									if (new Version(removeItems.GetString(addData)).CompareTo(newVersion) >= 0)
									{
										if (_enableLog)
										{
											Debug.LogFormat("{0}: {1} - this (or newer) file exists in REMOVE list, skip", addData, version);
										}
										continue;
									}
									else
									{
										//REMOVE item is older :( - remove item
										removeItems.Remove(addData);
									}
								}
								items.Add(addData, version);
					        }
				        }

				        if (itemObj.ContainsKey("Remove"))
				        {
					        JSONArray removeList = itemObj.GetArray("Remove");
					        for (int j = 0, rLength = removeList.Length; j < rLength; j++)
					        {
						        string removeData = String.Format(removeList[j].Str, _platformPrefix);

								// REMOVE list is checking - if REMOVE item exists - compare item version and new version

							    if (removeItems.ContainsKey(removeData) &&
								    new Version(removeItems.GetString(removeData)).CompareTo(newVersion) >= 0)
							    {
								    if (_enableLog)
								    {
									    Debug.LogFormat("{0}: {1} - this (or newer) file exists in REMOVE list already, skip", removeData, version);
								    }
								    continue;
							    }

							    // ADD list is checking - if ADD item exists - compare item version and new version

							    if (items.ContainsKey(removeData))
							    {
									// Only a strictly newer Add survives; for example, an Add at
									// 1.2.0 and a Remove at 1.2.0 leave only the Remove.
									if (new Version(items.GetString(removeData)).CompareTo(newVersion) > 0)
									{
										if (_enableLog)
										{
											Debug.LogFormat("{0}: {1} - newer file exists in ADD list, skip", removeData, version);
										}
										continue;
									}
									else
									{
										items.Remove(removeData);
									}
							    }
								removeItems.Add(removeData, version);
					        }
				        }

				        // Runs after Add and Remove, so it can cancel an Add from this same change
				        // list; unlike Remove, it records nothing in the Remove list.
				        if (itemObj.ContainsKey("Exclude"))
				        {
							// check if file exists in ADD list
							JSONArray excludeItems = itemObj.GetArray("Exclude");
					        for (int j = 0, exLength = excludeItems.Length; j < exLength; j++)
					        {
						        string excludeData = String.Format(excludeItems[j].Str, _platformPrefix);

							    if (items.ContainsKey(excludeData))
							    {
								    if (new Version(items.GetString(excludeData)).CompareTo(newVersion) > 0)
								    {
									    if (_enableLog)
									    {
										    Debug.LogFormat("{0}: {1} - newer file exists in ADD list, skip", excludeData, version);
									    }
								    }
									else
									{
										items.Remove(excludeData);
									}
							    }
					        }
				        }
				        item.SetList(ListType.Add, items);
				        item.SetList(ListType.Remove, removeItems);

						if (_enableLog)
						{
							Debug.LogFormat("==SetContentVersion {0}==", newVersion, version);
						}

						// Packs are stamped with each change list's version in turn, so after
						// ascending merges the last one applied sets the final value.
						item.SetContentVersion(newVersion);
			        }
		        }
	        }
	        return updateableLists;
        }

		/// <summary>
		/// Returns null when the version manager has no entry for the path, so an unknown file
		/// always passes the first Add check.
		/// </summary>
		private Version GetStoredVersion(string path)
		{
			string version = _versionManager.GetFileVersion(path);
			return version != null ? new Version(version) : null;
		}
    }
}
