/*
 * Marks the atlas's sprite list and the atlas itself as changed, then calls the callback at once.
 * When no atlas is set, it only calls back.
 */
using System;
using UnityEngine;

public class SpriteResetter : MonoBehaviour
{
    [SerializeField] private UIAtlas _atlasToUpdate;
    [SerializeField] private GameObject _rootObject;

    public void ResetAllSprites(Action callback)
    {
        if (_atlasToUpdate == null)
        {
            if (callback != null)
            {
                callback();
            }

            return;
        }

        _atlasToUpdate.MarkSpriteListAsChanged();
        _atlasToUpdate.MarkAsChanged();

        if (callback != null)
        {
            callback();
        }
    }
}
