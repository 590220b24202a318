/*
 * Core Spine enums and small contracts: blending, mixing, position, rotate and spacing modes,
 * texture loading and wrapping, and bone transform flags. It also has updatable and constraint
 * interfaces, where constraints add an int Order.
 */
using System;

namespace Spine
{
    public enum BlendMode
    {
        Normal,
        Additive,
        Multiply,
        Screen,
    }

    public interface IConstraint : IUpdatable
    {
        int Order { get; }
    }

    public interface IHasRendererObject
    {
        object RendererObject { get; }
    }

    public interface IUpdatable
    {
        void Update();
    }

    public enum MixDirection
    {
        In,
        Out,
    }

    public enum MixPose
    {
        Setup,
        Current,
        CurrentLayered,
    }

    public enum PositionMode
    {
        Fixed,
        Percent,
    }

    public enum RotateMode
    {
        Tangent,
        Chain,
        ChainScale,
    }

    /// <summary>
    /// Fixed is 1 and Percent is 2 here, but 0 and 1 in PositionMode, so these enums cannot be cast
    /// into each other by value.
    /// </summary>
    public enum SpacingMode
    {
        Length,
        Fixed,
        Percent,
    }

    public interface TextureLoader
    {
        void Load(AtlasPage page, string path);
        void Unload(object texture);
    }

    public enum TextureWrap
    {
        MirroredRepeat,
        ClampToEdge,
        Repeat,
    }

    /// <summary>
    /// Uses bits 1, 2 and 4: OnlyTranslation is 7 (all three bits) and NoScaleOrReflection is 6
    /// (bits 2 and 4); no member is 4 alone.
    /// </summary>
    [Flags]
    public enum TransformMode
    {
        Normal = 0,
        OnlyTranslation = 7,
        NoRotationOrReflection = 1,
        NoScale = 2,
        NoScaleOrReflection = 6,
    }
}
