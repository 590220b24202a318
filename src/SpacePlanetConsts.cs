/*
 * Holds fixed numbers for the space screen, laid out for a 1200 × 1920 design resolution: screen
 * and planet sizes, UFO path coefficients, localization keys for planet names, and timing values.
 */
using UnityEngine;

public class SpacePlanetConsts
{
    public static readonly int TargetScreenW = 1200;
    public static readonly int TargetScreenH = 1920;

    /// <summary>
    /// 1200 / 1920 = 0.625, the width-to-height ratio of the target screen.
    /// </summary>
    internal const float AspectRatio = (float)0.625;

    internal const float ScrollParalaxCoef1 = (float)0.3;
    internal const float ScrollParalaxCoef2 = (float)0.1;

    /// <summary>
    /// Coefficients for the UFO path: the sine argument scale, the sine amplitude and the linear
    /// slope, as used in SpaceAnimationController.UfoAnimationUpdate.
    /// </summary>
    public static readonly float CoefX = 0.01f;
    public static readonly int CoefSin = 100;
    public static readonly float CoefAddX = 0.2f;

    internal const float MaxSnapTime = (float)0.35;
    internal const float MinSpringSnapTime = (float)0.1;

    public static readonly string[] PlanetName = {"Common/Planet_name_1", "Common/Planet_name_2"};
    public static readonly int InitPlanetW = 970;

    internal const int UfoAnimationTimeStep = 5;
    internal const int UfoAnimationProbability = 30;
    internal const int UfoAnimationTime = 4;

    internal const int CometAnimationTimeStep = 4;
    internal const int CometAnimationProbability = 20;
    internal const int CometAnimationTime = 2;

    internal const int StarAnimationTimeStep = 1;
    internal const int StarAnimationProbability = 30;
    internal const int StarAnimationTime = 2;

    internal const float ClickRectCoef = 0.85f;
    internal const float ClickDistCoef = 0.08f;
    internal const float ClickAnimationTime = 0.4f;
}
