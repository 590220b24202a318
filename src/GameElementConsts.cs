/*
 * Holds shared constants for game elements: editor element type ids, sprite id strings, cloud
 * tuning values and the drop path tuning read by DropComponent. The drop positions are fractions
 * of the camera resolution and are multiplied by it in DropComponent.ResetDropCoefs. The time
 * vectors hold min and max seconds as x and y. The drop fields are static but not readonly, so
 * they can be changed at runtime.
 */
using UnityEngine;

public class GameElementConsts
{
   public enum EditorElementType
   {
      /// <summary>
      /// Each value is set explicitly, running from 0 to 18.
      /// </summary>
      SimpleRed = 0,
      SimpleOrange = 1,
      SimpleYellow = 2,
      SimpleGreen = 3,
      SimpleBlue = 4,
      SimplePink = 5,
      BirdLightning = 6,
      BirdMedic = 7,
      BirdZombie = 8,
      BirdMetal = 9,
      BirdSpike = 10,
      BirdIce = 11,
      BirdTornado = 12,
      BirdCaged = 13,
      BirdNest = 14,
      Boss = 15,
      Animal = 16,
      Bubble = 17,
      Undefined = 18,
   }

   public const string GameBoardSchemeKey = "LevelScheme";
   public const string CloudSpriteId = "Cloud";
   public const float CloudScaleFactor = 0.1f;
   public const int CloudMoveFactor = 7;
   public const int CloudMoveTime = 2;
   public const string ChainLinkSpriteId = "ChainLink";
   public const string ChainLockSpriteId = "ChainLock";
   public const string SarcophagusOpenSpriteId = "SarcophagusOpen";
   public const string SarcophagusCloseSpriteId = "SarcophagusClose";

   #region Drop

   public static Vector2 DropEndPoint = new Vector2(1.25f, 0.0f);
   public static Vector2 DropControlPoint1 = new Vector2(0.25f, 0.7f);
   public static Vector2 DropControlPoint1Random = new Vector2(0.0f, 0.2f);
   public static Vector2 DropControlPoint2 = new Vector2(0.5f, 0.25f);
   public static Vector2 DropControlPoint2Random = new Vector2(0.0f, 0.1f);
   public static float DropScaleFactor = 0.0f;
   public static Vector2 DropTime = new Vector2(1.5f, 3.0f);
   /// <summary>
   /// Min and max fractions of half the screen width; DropComponent picks an x edge between them on
   /// the travel side.
   /// </summary>
   public static Vector2 ForcedEndPoint = new Vector2(0.1f, 0.9f);

   public static Vector2 FinalDropEndPoint = new Vector2(0.3f, 0.15f);
   /// <summary>
   /// FinalDropEndPoint's spread of ±0.1 and ±0.25 is written as literals in
   /// DropComponent.ResetDropCoefs, which does not read this field.
   /// </summary>
   public static Vector2 FinalDropEndPointRnd = new Vector2(0.1f, 0.25f);
   public static Vector2 FinalDropControlPoint1 = new Vector2(0.25f, 0.0f);
   public static Vector2 FinalDropControlPoint2 = new Vector2(0.0f, 0.25f);
   public static Vector2 FinalDropTime = new Vector2(1.2f, 2.4f);
   #endregion
}
