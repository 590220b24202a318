/*
 * Holds the game's shared tuning values in one class: grid and wall sizes, color tables, animation
 * rates, shake settings, Unity layer indices and aiming limits. It runs no logic. Almost every
 * value is fixed when the class is first touched; the two plain static fields, MAX_SIGHT_PIVOTS
 * and ScreenSizeFactor, can be reassigned at runtime by any code. Six of the color tables hold six
 * entries, matching ColorsCount.
 */
using UnityEngine;


namespace BubbleBirds5.Game
{
    /// <summary>
    /// Every member is static. The class itself is not marked static, so it can still be
    /// instantiated, but an instance carries no data.
    /// </summary>
    public class GameConsts
    {
        /// <summary>
        /// As a const, this value is copied into each assembly that reads it at compile time, so
        /// changing it needs those callers rebuilt. The static readonly fields below are read at
        /// runtime instead.
        /// </summary>
        public const int ColorsCount = 6;
        /// <summary>
        /// Base unit for the grid sizes; WallWidth below is computed from it.
        /// </summary>
        public static readonly int CellWidth = 102;

        /// <summary>
        /// With a CellWidth of 102 this evaluates to 204. Static initializers run in textual order,
        /// so CellWidth must stay declared above this line, or it would still read 0 here.
        /// </summary>
        public static readonly int WallWidth = CellWidth * 2;
        public static readonly int BirdColliderRadius = 39;
        public static readonly int SightSpriteWidth = 29;
        public static readonly int LastSightSegmentLenght = 200;


        public static readonly int RowLength = 11;
        public static readonly int NestYPosition = 125;
        public static readonly int BirdCollectorMargin = 8;

        /// <summary>
        /// Holds three entries. Readonly only fixes the array reference, so any code can overwrite
        /// an element, and every reader then sees the change.
        /// </summary>
        public static readonly float[] PoolWidth = new float[] { 17.0f, 19.5f, 22.0f };

        public static readonly float WinAnimationShootPause = 0.05f;

        public static readonly Vector2 NestBoxPosition = new Vector2(10, 0.0f);
        /// <summary>
        /// Holds two x, y, z positions. The readonly array caveat above applies here too.
        /// </summary>
        public static readonly Vector3[] NestBirdPosition = new Vector3[] { new Vector3(0, 168, -30), new Vector3(142, 10, -5) };
        public static readonly float NestBirdScale = 0.8f;

        /// <summary>
        /// Each channel is a 0 to 255 value divided by 255 to fit Unity's 0 to 1 Color range, so
        /// 221f / 255f gives about 0.867 red. With no alpha argument, alpha is 1.
        /// </summary>
        public static readonly Color[] BirdColor = new Color[] {new Color(221f / 255f, 10f / 255f, 18f / 255f),
                                                      new Color(245f / 255f,132f / 255f, 30f / 255f),
                                                      new Color(255f / 255f,232f / 255f, 33f / 255f),
                                                      new Color(92f / 255f,166f / 255f, 33f / 255f),
                                                      new Color(10f / 255f,89f / 255f, 222f / 255f),
                                                      new Color(135f / 255f,0f , 104 / 255f)
                                                           };

        /// <summary>
        /// Uses the same six-entry, byte-over-255 layout as BirdColor.
        /// </summary>
        public static readonly Color[] BirdBlowupColor = new Color[] {  new Color(255f / 255f,79f / 255f, 79f / 255f),
                                                     new Color(255f / 255f,153f / 255f, 60f / 255f),
                                                     new Color(255f / 255f,255f / 255f, 98f / 255f),
                                                     new Color(64f / 255f,212f / 255f, 65f / 255f),
                                                     new Color(77f / 255f,178f / 255f, 255f / 255f),
                                                     new Color(245f / 255f,81f / 255f, 255f / 255f)
                                                          };

        /// <summary>
        /// Written directly in the 0 to 1 range rather than as a byte value over 255.
        /// </summary>
        public static readonly Color AnimalColor = new Color(0.44f, 0.92f, 0.83f);  //greenblue

        public static readonly Color[] BossBGColor = new Color[] { new Color(247f / 255f,25f / 255f, 33f / 255f),
                                                     new Color(255f / 255f,127f / 255f, 9f / 255f),
                                                     new Color(255f / 255f,213f / 255f, 17f / 255f),
                                                     new Color(24f / 255f,210f / 255f, 63f / 255f),
                                                     new Color(33f / 255f,132f / 255f, 255f / 255f),
                                                     new Color(255f / 255f,74f / 255f, 173f / 255f)
                                                          };

        /// <summary>
        /// This table and the ones after it give channels as 0 to 1 floats directly, not as bytes
        /// divided by 255.
        /// </summary>
        public static readonly Color[] BossOrbColor = new Color[] { new Color(1f, 0.204f, 0.251f),
                                                     new Color(1f, 0.463f, 0.055f),
                                                     new Color(1f, 0.796f, 0.125f),
                                                     new Color(0.235f, 0.745f, 0.145f),
                                                     new Color(0f, 0.722f, 1f),
                                                     new Color(1f, 0.153f, 0.714f)
                                                          };

        public static readonly Color[] RegularStarColor = new Color[] { new Color(1f, 0.38f, 0.24f),
                                                     new Color(1f, 0.82f, 0.16f),
                                                     new Color(1f, 0.94f, 0.49f),
                                                     new Color(0.59f, 96f, 0f),
                                                     new Color(0.45f, 0.92f, 1f),
                                                     new Color(0.9f, 0.49f, 0.7f)
                                                          };


        public static readonly Color[] RegularCircleColor = new Color[] { new Color(0.95f, 0.05f, 0.24f),
                                                     new Color(1f, 0.4f, 0f),
                                                     new Color(1f, 0.68f, 0f),
                                                     new Color(0.22f, 0.54f, 0f),
                                                     new Color(0f, 0.19f, 1f),
                                                     new Color(0.79f, 0f, 0.82f)
                                                          };

        /// <summary>
        /// Holds seven entries, and PowerupBirdColor below holds three, unlike the six-entry tables
        /// above. Any index must stay within each array's own length.
        /// </summary>
        public static readonly Color[] ObstacleBirdColor = new Color[] { new Color(0.7f, 0.43f, 0.91f),
                                                    new Color(0f, 0f, 0f),
                                                    new Color(0f, 0f, 0f),
                                                    new Color(0.46f, 0.46f, 0.46f),
                                                    new Color(0.46f, 0.46f, 0.46f),
                                                    new Color(0.31f, 0.69f, 0.98f),
                                                    new Color(0.14f, 0.72f, 0.08f)
                                                          };

        public static readonly Color[] PowerupBirdColor = new Color[] { new Color(1f, 1f, 1f),
                                                        new Color(0f, 0f, 0f),
                                                        new Color(1f, 0.68f, 0.08f)
                                                          };

        public static readonly int FreeRowsCount = 5;
        public static readonly int MinLaunchHeight = 0;
        public static readonly int MinBlockSightHeight = 162;


        public static readonly int TornadoHitCounter = 3;

        public static readonly int BirdAnimationChance = 45;
        public static readonly int BirdAnimationPeriod = 20;
        public static readonly int BirdLightAnimationChance = 100;
        public static readonly int BirdLightAnimationPeriod = 5;
        public static readonly int AnimalAnimationChance = 20;
        public static readonly int AnimalAnimationPeriod = 5;
        
        public static readonly int GameBoardInitialZ = 100;
        public static readonly int ZombieScullDy = 30;
        public static readonly int BossOrbDY = 13;
        public static readonly float TornadoSwallowCoef = 4.5f;
        public static readonly int ShotCountMin = 10;
        public static readonly float ShotCountAnimPeriod = 1.0f;
        public static readonly int MedicPower = 3;
        public static readonly float NestFlightTime = 1.0f;
        public static readonly float NestTargetScale = 0.5f;

        /// <summary>
        /// Each shake effect uses five matching values with the suffixes Duration, Streingth,
        /// Vibration, Rnd and Fade. The same pattern repeats for the main bomb, player bomb and
        /// main fire sets.
        /// </summary>
        public static readonly float MainBombShakeDuration = 0.8f;
        public static readonly float MainBombShakeStreingth = 20f;
        public static readonly int MainBombShakeVibration = 20;
        public static readonly float MainBombShakeRnd = 110.0f;
        public static readonly bool MainBombShakeFade = true;

        /// <summary>
        /// Same five-value shape as the main bomb set, with a shorter duration, lower strength, and
        /// fade turned off.
        /// </summary>
        public static readonly float PlayerBombShakeDuration = 0.4f;
        public static readonly float PlayerBombShakeStreingth = 0.1f;
        public static readonly int PlayerBombShakeVibration = 22;
        public static readonly float PlayerBombShakeRnd = 100f;
        public static readonly bool PlayerBombShakeFade = false;

        /// <summary>
        /// The main fire set keeps fade off and has the longest duration of the three shake sets.
        /// </summary>
        public static readonly float MainFireShakeDuration = 10f;
        public static readonly float MainFireShakeStreingth = 5f;
        public static readonly int MainFireShakeVibration = 10;
        public static readonly float MainFireShakeRnd = 100f;
        public static readonly bool MainFireShakeFade = false;

        /// <summary>
        /// These are layer indices, not masks. Unity has 32 layers numbered 0 to 31, and a physics
        /// query mask needs 1 &lt;&lt; index, so GameLayer 8 becomes the mask 256.
        /// </summary>
        public static readonly int GameLayer = 8;
        public static readonly int DropLayer = 9;
        public static readonly int WallLayer = 10;
        public static readonly int PoolLayer = 11;
        public static readonly int BulletLayer = 12;

        /// <summary>
        /// The numbering skips 13 to 16 and 18 to 20. Every index stays within Unity's 0 to 31
        /// range.
        /// </summary>
        public static readonly int DropAnimalLayer = 17;
        public static readonly int BottomHelperLayer = 21;
        public static readonly int WallHelperLayerLeft = 22;
        public static readonly int WallHelperLayerRight = 23;
        public static readonly int WallHelperLayerTop = 24;


        /// <summary>
        /// Rotation tuning is kept together with the sight tolerances and limits that follow.
        /// </summary>
        public static readonly int RotationSpeed = 150;
        public static readonly float RotatingVelociteFactor = 0.96f;
        public static readonly float MinAngularVelocity = 0.24f;
        public static readonly float SightMoveTolerance = 10.0f;
        public static readonly float FloatTolerance = 0.03f;
        /// <summary>
        /// Has no readonly modifier, so any code can reassign it, and the new value is shared by
        /// every later reader.
        /// </summary>
        public static int MAX_SIGHT_PIVOTS = 4;
        public static readonly float MaxAngleSight = 65;

        /// <summary>
        /// Like MAX_SIGHT_PIVOTS, this is a plain static field: the value most recently stored is
        /// the one all code sees.
        /// </summary>
        public static float ScreenSizeFactor = 1.94f;



    }
}
