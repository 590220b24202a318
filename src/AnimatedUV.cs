/*
 * Scrolls the main texture offset of the assigned material each frame, in edit mode too, and
 * applies its tiling and render queue. On enable it applies those settings, writes the start
 * offset and listens for the all-materials-loaded event, which applies the settings again. Disable
 * removes the listener. Offsets and settings act only on the serialized needMaterial field, so
 * nothing changes while it is unassigned.
 */
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using UnityEngine;



[ExecuteInEditMode]
public class AnimatedUV : MonoBehaviour
{
    [SerializeField]
    private Material needMaterial;
    [SerializeField]
    private     float       startOffsetX;
    [SerializeField]
    private     float       startOffsetY;
    [SerializeField]
    private     bool    animX;
    [SerializeField]
    private     bool    animY;
    /// <summary>
    /// Running offsets per axis, kept between frames so the scroll accumulates; both start at 0.
    /// </summary>
    private float curOffsetX;
    private float curOffsetY;
    private Renderer        _rendererComponent;
    private Material        _cachMaterial;
    [SerializeField]    private     Vector2     _tilling        = Vector2.one;
    [SerializeField]    private     float       speedAnim       = 1.0f;
    /// <summary>
    /// Distance scrolled per second along each axis at speedAnim 1, and also the length the scroll
    /// wraps at.
    /// </summary>
    [SerializeField]    private     float       offsetX         = -1;
    [SerializeField]     private    float       offsetY         = -1;
    [SerializeField]    private     int         renderQueue     = 3000;


    //-----------------------------------------------------------------------------------------------------------------------
    private     Renderer RendererComponent
    {
        get
        {
            // Looks the Renderer up once and caches it for later reads.
            if (_rendererComponent == null)
            {
                _rendererComponent = GetComponent<Renderer>();
            }
            return _rendererComponent;
        }
    }
    //-----------------------------------------------------------------------------------------------------------------------
    private Material NeedMaterial
    {
        get
        {
            // Falls back to the renderer's sharedMaterial and stores it in needMaterial, so later
            // reads return it without another lookup.
            if (needMaterial == null && RendererComponent != null)
            {
                needMaterial    = RendererComponent.sharedMaterial;
            }

            return needMaterial;
        }
    }
    //-----------------------------------------------------------------------------------------------------------------------
    private     Vector2     TextureOffset
    {
        get
        {
            // Reads the needMaterial field directly rather than through NeedMaterial, so there is
            // no renderer fallback here.
            if (needMaterial != null)
            {
                return needMaterial.mainTextureOffset;
            }

            return Vector2.zero;
        }
        set
        {
            if (needMaterial != null)
            {
                needMaterial.mainTextureOffset = value;
            }
        }
    }

    //-----------------------------------------------------------------------------------------------------------------------------------
    void OnEnable()
    {
        RefreshSettingsMaterial();

        GEvents.AddListener<GE_Common.OnLoadAllMaterial>(OnCompleteLoadMaterials);
        if (needMaterial != null)
        {
            // Update replaces this on the next frame with the value from CalculateOffset.
            needMaterial.mainTextureOffset  = new Vector2(startOffsetX, startOffsetY);
        }
    }
    //-----------------------------------------------------------------------------------------------------------------------------------
    void OnDisable()
    {
        GEvents.RemoveListener<GE_Common.OnLoadAllMaterial>(OnCompleteLoadMaterials);
    }
    //-----------------------------------------------------------------------------------------------------------------------
    void Update()
    {
        // The returned vector replaces the whole offset, so an axis that is not animated is set to
        // 0.
        TextureOffset   = CalculateOffset();

        // In edit mode tiling and render queue are pushed every frame, so inspector changes show
        // at once.
        if (!Application.isPlaying)
        {
            RefreshSettingsMaterial();
        }
    }
    //-----------------------------------------------------------------------------------------------------------------------
    private     Vector2     CalculateOffset()
    {
        float   kAnim       = speedAnim * Time.deltaTime;
        Vector2 v2          = Vector2.zero;
        if (animX)
        {
            // The remainder keeps the offset within one wrap length and takes the sign of the sum.
            // With offsetX -1, speedAnim 1 and 0.5 s frames, curOffsetX goes 0, then -0.5, then -1
            // % -1 = 0.
            curOffsetX  = (curOffsetX + offsetX * kAnim) % (offsetX);
            v2.x        = curOffsetX;
        }
        if (animY)
        {
            curOffsetY  = (curOffsetY + offsetY * kAnim) % (offsetY);
            v2.y        = curOffsetY;
        }
        return v2;
    }

    //-----------------------------------------------------------------------------------------------------------------------
	private void OnCompleteLoadMaterials(GE_Common.OnLoadAllMaterial data)
	{
        RefreshSettingsMaterial();
	}
    //-----------------------------------------------------------------------------------------------------------------------
    private void RefreshSettingsMaterial()
    {
        // Like TextureOffset, this needs the needMaterial field to be set.
        if (needMaterial != null)
        {
            needMaterial.mainTextureScale   = _tilling;
            needMaterial.renderQueue        = renderQueue;
        }
    }
}
