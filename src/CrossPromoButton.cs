/*
 * Shows a cross-promotion button whose icon and visibility follow the UCPManager singleton, and
 * opens the cross-promo window when it is clicked while visible. Enabling calls Init at once if
 * the manager has finished initialising, and otherwise subscribes Init to its completion event,
 * which disabling removes. Init registers the button as an observer of the manager, wires the
 * click handler and applies the manager's stored button args through UpdateState. The texture
 * starts hidden, and the observer is removed on destroy.
 */
using System;
using UnityEngine;
using Assets.Scripts.UCP.Interfaces;
using Assets.UnityCrossPromoPELVINO.Engine;
using Assets.UnityCrossPromoPELVINO.Engine.DebugTools;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.Common;
using CalveVel.Helpers.Singleton;

public class CrossPromoButton : MonoBehaviour, IObserver
{
    /// <summary>
    /// Manager the button registered with in Init, kept so OnDestroy can unregister from it.
    /// </summary>
    private ISubject _subject;
    [SerializeField]
    private UITexture _uiTexture;

    [SerializeField]
    private UIButton _uiButton;
    [SerializeField]
    private int _textureWidth;
    [SerializeField]
    private int _textureHeight;

    /// <summary>
    /// True only after a visibility event said visible, and clicks are ignored while it is false.
    /// </summary>
    private bool _buttonActive;

    private void Awake()
    {
        // Stays hidden until a visibility event shows it.
        NGUITools.SetActive(_uiTexture.gameObject, false);
    }

    private void OnEnable()
    {
        if (PermanentSingleton<UCPManager>.Instance.IsInitCompleted())
        {
            Init();
        }
        else
        {
            PermanentSingleton<UCPManager>.Instance.OnInitComplited += Init;
        }
    }

    private void OnDisable()
    {
        // Equals(null) also catches an instance that compares equal to null, as a destroyed Unity
        // object does.
        if (PermanentSingleton<UCPManager>.Instance == null || PermanentSingleton<UCPManager>.Instance.Equals(null))
        {
            return;
        }
        PermanentSingleton<UCPManager>.Instance.OnInitComplited -= Init;
    }

    public void Init()
    {
        if (_uiTexture == null)
        {
            // The missing texture is only logged; Init goes on.
            Debug.LogException(new UnityException("UIUcpButton. textureUcpButton is null!"));
        }

        _subject = PermanentSingleton<UCPManager>.Instance;
        _subject.RegisterObserver(this);

        if (_uiButton != null)
        {
            // Assigning onClick replaces any earlier handler, so repeated Init calls do not stack
            // clicks.
            UIEventListener.Get(_uiButton.gameObject).onClick = OnButtonClicked;
        }

        UpdateState(PermanentSingleton<UCPManager>.Instance.GetStoredButtonArgs());
    }

    public void OnButtonClicked(GameObject obj)
    {
        UCP_TaggedLoger.Log("OnButtonClicked ");
        if (_buttonActive)
        {
            PermanentSingleton<UCPManager>.Instance.OpenCrossPromoWindow();
        }
    }

    public void UpdateState<T>(T args)
    {
        // Null args leave the button unchanged, and so do args that are not
        // UCP_EventArgsGeneric<UCP_IEventIdentifier>.
        if (args == null)
        {
            return;
        }
        UCP_EventArgsGeneric<UCP_IEventIdentifier> eventArgs = args as UCP_EventArgsGeneric<UCP_IEventIdentifier>;
        if (eventArgs != null)
        {
            Texture2D textureDefault = PermanentSingleton<UCPManager>.Instance.GetButtonTexture();
            switch ((eventArgs).EventType)
            {
                case UCP_EventEnum.UcpButtonIconChanged:
                    {
                        StructUcpButtonTextures textures = eventArgs.SomeObject.UcpButtonTextures;
                        ChangeUcpButtonIcon(textures.TexturesButtonNormal);
                    }
                    break;
                case UCP_EventEnum.UcpButtonVisibilityStateChanged:
                    {
                        bool isVisible = eventArgs.SomeObject.UcpButtonState;
                        // Showing the button while it has no icon yet falls back to the manager's
                        // default texture.
                        if (isVisible && _uiTexture.mainTexture == null)
                        {
                            ChangeUcpButtonIcon(textureDefault);
                        }
                        ChangeUcpButtonVisibilityState(isVisible);
                    }
                    break;
            }
        }
    }

    private void ChangeUcpButtonIcon(Texture2D textures)
    {
        if (_uiTexture != null)
        {
            _uiTexture.mainTexture = textures;
            // MakePixelPerfect runs first, and the serialized width and height then override the
            // size it set.
            _uiTexture.MakePixelPerfect();
            _uiTexture.width = _textureWidth;
            _uiTexture.height = _textureHeight;
        }
    }

    private void ChangeUcpButtonVisibilityState(bool isVisible)
    {
        UCP_TaggedLoger.Log("ChangeUcpButtonVisibilityState " + isVisible);
        _buttonActive = isVisible;
        if (_uiTexture != null)
        {
            NGUITools.SetActive(_uiTexture.gameObject, isVisible);
        }
    }

    private void OnDestroy()
    {
        if (_subject != null)
        {
            _subject.RemoveObserver(this);
        }
    }
}
