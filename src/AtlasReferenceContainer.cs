/*
 * Returns the serialized tk2d sprite collection at a planet index; an index outside the array
 * throws.
 */
using UnityEngine;

public class AtlasReferenceContainer : MonoBehaviour
{

    [SerializeField] 
    private tk2dSpriteCollectionData[] _gamePlanetAtlas;

    public tk2dSpriteCollectionData GetGamePlanetAtlas(int planetId)
    {
        return _gamePlanetAtlas[planetId];
    }
}
