/*
 * Supplies extra material bundles to the material loader: in bonus game mode it returns the
 * serialized bonus bundle list, otherwise an empty array.
 */
using System;
using static BubbleBirds5.Settings.GameplaySettings;
using UnityEngine;

namespace BubbleBirds5.Model
{
    public class GameMaterialLoaderFilter : MaterialLoaderFilter
    {
        [Serializable]
        private class BonusGameMaterial
        {
            public MaterialLoader.MaterialsBundleInfo[] MaterialsBundleInfo;
        }
        
        [SerializeField] private MaterialLoader.MaterialsBundleInfo[] _bonusGameMaterial;
        
        public override MaterialLoader.MaterialsBundleInfo[] GetAdditionalMaterialsBundleInfo()
        {
            // Starting with an empty array means callers get a zero-length result rather than null
            // outside bonus mode; in bonus mode the serialized field itself is returned.
            MaterialLoader.MaterialsBundleInfo[] additionalMaterialsBundleInfo = new MaterialLoader.MaterialsBundleInfo[] {};
            
            if (BubbleBirds5.Settings.GameplaySettings.Game.GameMode == BubbleBirds5.Settings.GameMode.bonuse)
                additionalMaterialsBundleInfo = _bonusGameMaterial;
            return additionalMaterialsBundleInfo;
        }
    }
}
