/*
 * Supplies extra material bundle groups for MaterialLoader to load alongside its own. The menu
 * variant picks the serialized entry whose LocationId matches the map's current location, using -1
 * when no MapViewController singleton exists, and returns that entry's groups as a new array.
 */
using System.Collections.Generic;
using Assets.Scripts.CardsScreen.Model;
using BubbleBirds5.Controller.Map;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Model
{
    public abstract class MaterialLoaderFilter : MonoBehaviour
    {
        public abstract MaterialLoader.MaterialsBundleInfo[] GetAdditionalMaterialsBundleInfo();
    }

    public class MenuMaterialLoaderFilter : MaterialLoaderFilter
    {
        /// <summary>
        /// Links a location id to the bundle groups needed for it; these are set in the inspector.
        /// </summary>
        [System.Serializable]
        class PlanetMaterials
        {
            public int LocationId;
            public MaterialLoader.MaterialsBundleInfo[] MaterialsBundleInfo;
        }

        [SerializeField] List<PlanetMaterials> planetMaterials;

        public override MaterialLoader.MaterialsBundleInfo[] GetAdditionalMaterialsBundleInfo()
        {
            var bufList = new List<MaterialLoader.MaterialsBundleInfo>();
            
            var numLocationForLoad = -1;
            if (Singleton<MapViewController>.Exist)
            {
                var curLocation = Singleton<MapViewController>.Instance.CurrentLocation;
                numLocationForLoad = curLocation.LocationID;
            }
            
            // Find returns the first matching entry. With no match the result is an empty array,
            // so only the loader's own materials are loaded.
            var currentMaterial = planetMaterials.Find(x => x.LocationId == numLocationForLoad);
            
            List<PlanetMaterials> secondaryMaterials = null;
            
            if (currentMaterial != null)
            {
                bufList.AddRange(currentMaterial.MaterialsBundleInfo);
            }
            if (secondaryMaterials != null)
            {
                foreach (var secondaryMaterial in secondaryMaterials)
                {
                    bufList.AddRange(secondaryMaterial.MaterialsBundleInfo);
                }
            }

            return bufList.ToArray();
        }
    }
}
