/*
 * Declares a downloader set up with a host MonoBehaviour. It reports each loaded entry of a string
 * list through one callback and the end through another.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace CalveVel.LeveUpdater {
  public interface ILuDownloader {
    void Init( MonoBehaviour parentObject);
    void GetLevels(List<string> levelsList, Action<string> levelLoadedCallback, Action allLevelsLoadedCallback);
  }
}
