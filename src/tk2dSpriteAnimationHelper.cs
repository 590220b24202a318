/*
 * Keeps a serialized sprite name and, when it is set through SpriteIndex, applies it to the
 * assigned tk2d sprite by looking the id up in that sprite's collection.
 */
using UnityEngine;

/// <summary>
/// Helper class for running sprite animations in Editor
/// </summary>
[RequireComponent(typeof(tk2dBaseSprite))]
[ExecuteInEditMode]
public class tk2dSpriteAnimationHelper : MonoBehaviour
{
    [SerializeField]    
    private tk2dBaseSprite _sprite;

    #region Properties

    public string SpriteIndex
    {
        get { return _spriteIndex; }
        set
        {
            _spriteIndex = value;
            // Only this setter changes the sprite; assigning the field directly leaves the
            // displayed sprite as it is.
            _sprite.SetSprite(_sprite.Collection.GetSpriteIdByName(_spriteIndex));
        }
    }

    [SerializeField]
    protected string _spriteIndex;

    #endregion
}
