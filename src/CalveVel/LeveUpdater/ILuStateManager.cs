/*
 * Declares a string list that is set up with a MonoBehaviour and a completion callback, and can be
 * updated one id at a time.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace CalveVel.LeveUpdater {
  public interface ILuStateManager {

    void Init( MonoBehaviour parentObject, Action initComplete );
    List<string> GetLevelsList();
    void UpdateLevelsList( string levelId );
  }
 }
