// Stand-in for 2D Toolkit's sprite collection and sprite definition: named sprites looked up by name or id; no atlas is loaded.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public string spriteCollectionName;

    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    private bool? _blank;

    public int Count
    {
        get { return spriteDefinitions.Length; }
    }

    /// <summary>
    /// 0 for a name the collection does not have.
    /// </summary>
    public int GetSpriteIdByName(string name)
    {
        return GetSpriteIdByName(name, 0);
    }

    /// <summary>
    /// A blank collection (one that came with no definitions) takes any name, adding it.
    /// </summary>
    internal int GetSpriteIdByName(string name, int defaultValue)
    {
        if (!_blank.HasValue)
        {
            _blank = spriteDefinitions.Length == 0;
        }

        for (int i = 0; i < spriteDefinitions.Length; i++)
        {
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
            {
                return i;
            }
        }

        if (!_blank.Value || name == null)
        {
            return defaultValue;
        }

        Array.Resize(ref spriteDefinitions, spriteDefinitions.Length + 1);
        spriteDefinitions[spriteDefinitions.Length - 1] = new tk2dSpriteDefinition { name = name };
        return spriteDefinitions.Length - 1;
    }

    internal tk2dSpriteDefinition GetDefinition(int spriteId)
    {
        return spriteId >= 0 && spriteId < spriteDefinitions.Length ? spriteDefinitions[spriteId] : null;
    }
}
