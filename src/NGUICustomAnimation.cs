/*
 * Plays a flipbook on the UISprite of the same object, in play mode only, by switching its sprite
 * name through nameSprites at countFrameInSeconds frames per second. When looping it wraps back to
 * the first frame. Otherwise the sprite is hidden after the last frame, and enabling the component
 * again restarts it. Awake shows the first frame, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public sealed class NGUICustomAnimation : MonoBehaviour
{
    public     float           countFrameInSeconds    = 10;
    public     bool            isLoop                 = false;

    public string[] nameSprites;

    /// <summary>
    /// Seconds per frame, fixed in Awake from countFrameInSeconds, so later changes to the rate are
    /// not picked up.
    /// </summary>
    private float speed                    = 0;
    private float _timer                  = 0;

    [SerializeField][HideInInspector]
    private     UISprite        cachSprite;

    private bool isEndAnim;

    /// <summary>
    /// Index currently shown; it is -1 until the first sprite is set, so frame 0 is always applied.
    /// </summary>
    private int             numCurSelectSprite       = -1;
    //-----------------------------------------------------------------------------------------------------------------------
    void Awake()
    {
        cachSprite  = GetComponent<UISprite>();
        speed       = 1.0f / countFrameInSeconds;

        SetNumSprite(0);
    }

    //-----------------------------------------------------------------------------------------------------------------------
    void Update()
    {
        if (Application.isPlaying)
        {
            if (!isEndAnim && nameSprites != null && nameSprites.Length > 0)
            {
                CheckSpriteByTime();
            }
        }
    }

    void OnEnable()
    {
        if (!isLoop)
        {
            _timer          = 0;
            cachSprite.enabled = true;
            isEndAnim       = false;
        }
    }

    private void CheckSpriteByTime()
    {
        _timer  += Time.deltaTime;
        // Frame index from elapsed time: at 10 frames per second speed is 0.1, so 0.35 s gives
        // frame 3.
        int sp  = (int) (_timer / speed);
        //----------------------------------------------
        if (sp >= nameSprites.Length)
        {
            if (isLoop)
            {
                // The timer keeps growing and the modulo maps it back, e.g. frame 12 of 10 sprites
                // shows sprite 2.
                sp  = sp % nameSprites.Length;
            }
            else	// !isLoop
            {
                cachSprite.enabled   = false;
                isEndAnim           = true;
                return;
            }
        }
        //----------------------------------------------
        SetNumSprite(sp);
    }

    private void SetNumSprite(int val)
    {
        // Skips an unchanged index so the sprite is not reassigned every frame, and ignores
        // out-of-range indexes.
        if (cachSprite != null && nameSprites != null && val != numCurSelectSprite )
        {
            if (val >= 0 && val < nameSprites.Length)
            {
                numCurSelectSprite      = val;
                cachSprite.spriteName   = nameSprites[val];
            }
        }
    }
}
