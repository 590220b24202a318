/*
 * Models one level: its type and goal, ball count, star thresholds, available power-ups and
 * boosts, background and game board, along with JSON round-tripping and rule checks. The ID drives
 * everything tied to the level number: setting it parses the number, which in turn picks the
 * location and background through LocationDataBase. Parse fills a Level from JSON and uses
 * defaults for missing optional keys, ToJSON writes it back, and Validate throws ArgumentException
 * at the first broken rule instead of returning false.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Grid;
using Boomlagoon.JSON;
using I2.Loc;
using Assets.Scripts.CardsScreen.DataBase;
using System.Linq;
using BubbleBirds5.Model.PowerUps;
using Assets.Scripts.CardsScreen.Model;

namespace BubbleBirds5.Model.Level
{
    public class Level
    {
        public const int MAX_STARS = 3;
        public const int MAX_BIRD_CAGES = 6;

        private const string LOCATION__BACKGROUND_FORMAT = "background {0}";

        /// <summary>
        /// A value of -1 means the ID held no parsable number in its second space-separated token.
        /// </summary>
        private int _LevelNumber = -1;

        private string _ID = string.Empty;

        /// <summary>
        /// Holds the star and points of the highest threshold seen by SetStarPoints, starting as
        /// (0, 0).
        /// </summary>
        private KeyValuePair<int, int> _maximumStarPoints;
        private Dictionary<int, int> _starsPoints;
        private List<PowerUp> _availibalePowerUps;
        private List<Boost> _availibaleBoosts;

        private LevelType _levelType;
        private LevelGoal _goal;
        private GameBoard _board;
        private int _ballsCount;
        private int _hardAttempts;
        

        /// <summary>
        /// Seeds stars 1 to 3 with 0 points, so the dictionary always holds those three keys,
        /// inserted in that order. Because each 0 ties the previous maximum, the loop also leaves
        /// the maximum at (3, 0).
        /// </summary>
        private Level() {
            _starsPoints = new Dictionary<int, int>();
            _availibalePowerUps = new List<PowerUp>();
            _availibaleBoosts = new List<Boost>();

            _goal = LevelGoal.Cages;
            _levelType = LevelType.Normal;

            for ( int i = 1; i <= MAX_STARS; ++i )
            {
                SetStarPoints( i, 0 );
            }
        }

        public Background Background { get; set; }

        public string ID
        {
            get
            {
                return _ID;
            }

            // Keeps LevelNumber in step with the ID. The value must not be null, because
            // GetLevelNumber splits it.
            set
            {
                _ID = value;
                _LevelNumber = GetLevelNumber(_ID);
            }
        }

        public string NameLevel
        {
            // Combines the localized "Common/Level" term with the number, which shows -1 when the
            // ID had none.
            get { return string.Format("{0} {1}", ScriptLocalization.Get("Common/Level"), LevelNumber); }
        }

        public int LevelNumber
        {
            get { return _LevelNumber; }
        }


        public LevelType Type
        {
            get { return _levelType; }
            set
            {
                if ( !Equals( _levelType, value ) )
                {
                    _levelType = value;
                }
            }
        }

        public LevelGoal Goal
        {
            get { return _goal; }
            set
            {
                if ( !Equals( _goal, value ) )
                {
                    _goal = value;
                }
            }
        }

        public int GoalElementsCount
        {
            // Gives the number of things the player must clear for the current goal: the animals
            // on the board, the fixed six cages, or the boss's health points. Any other goal gives
            // 0. For the Boss goal, First throws if the board holds no boss.
            get
            {
                int count = 0;
                if ( Goal == LevelGoal.Animal )
                {
                    count = Board.GetElements( true ).Count( x => x is Animal );
                }

                if ( Goal == LevelGoal.Cages )
                {
                    count = MAX_BIRD_CAGES;
                }

                if ( Goal == LevelGoal.Boss )
                {
                    IGameBoardElement boss =  Board.GetElements( true ).First( x => x is BubbleBirds5.Model.Game.Boss.Boss );
                    if ( boss != null )
                    {
                        count = ( boss as BubbleBirds5.Model.Game.Boss.Boss ).HealthPoints;
                    }
                }

                return count;
            }
        }

        public GameBoard Board
        {
            get { return _board; }
            set { _board = value; }
        }

        public int BallsCount
        {
            get { return _ballsCount; }
            set { _ballsCount = value; }
        }

        public int HardAttempts
        {
            get { return _hardAttempts; }
            set { _hardAttempts = value; }
        }

        public int LocationID
        {
            // Looks up the location that owns the level number, so the ID must be set first.
            get
            {
                int level = LevelNumber;
                return LocationDataBase.Instance.GetLocationStaticDataByLevel(level).LocationID;
            }
        }

        /************************************************************************************/

        public static Level Create(LevelType type, LevelGoal goal)
        {
            // The new level has an empty board and all three star thresholds at 0. It has no ID,
            // so LevelNumber stays -1, and Background stays null until it is set.
            Level level = new Level
                              {
                                  Type = type,
                                  Goal = goal,
                                  Board = GameBoard.Empty,
                              };

            return level;
        }

        /************************************************************************************/

        public static Level Parse( string str )
        {
            return Parse( JSONObject.Parse( str ) );
        }

        public static Level Parse(JSONObject obj)
        {
            Level level = new Level();

            // Type and Goal are required. Enum.Parse throws for a value that names no member, and
            // that exception is not caught here.
            level.Type = (LevelType)Enum.Parse( typeof (LevelType), obj.GetString( "Type" ) );
            level.Goal = (LevelGoal)Enum.Parse( typeof (LevelGoal), obj.GetString( "Goal" ) );

            // Optional keys fall back to defaults when reading them throws ArgumentNullException:
            // 1 ball, -1 hard attempts, and an empty ID.
            try {
                level.BallsCount = (int)obj.GetNumber( "Balls" );
            }
            catch ( ArgumentNullException ) {
                level.BallsCount = 1;
            }

            try
            {
                level.HardAttempts = (int)obj.GetNumber( "Hard" );
            }
            catch ( ArgumentNullException ) {
                level.HardAttempts = -1;
            }

            // The ID must be read before the background is chosen, because GetBackgroundName uses
            // the level number derived from it.
            try
            {
                level.ID = obj.GetString( "ID" );
            }
            catch ( ArgumentNullException ) {
                level.ID = string.Empty;
            }

            // The background comes from the level's location, not from the "Background" entry that
            // ToJSON writes, so that entry is never read back. The new Background has a null
            // FileName.
            string levelBackgroundName = GetBackgroundName( level.LevelNumber );

            level.Background = new Background(levelBackgroundName);

            // Star keys are numeric strings such as "1". int.Parse throws on any other key, and
            // SetStarPoints drops stars outside 1 to 3.
            JSONObject stars = obj.GetObject( "Stars" );
            foreach ( KeyValuePair<string, JSONValue> pair in stars )
            {
                int star = int.Parse( pair.Key );
                int points = (int)pair.Value.Number;

                level.SetStarPoints( star, points );
            }

            // PowerUps is required, and each entry goes through AddAvailibalePowerUp, which skips
            // anything the list already Contains. Boosts are neither read here nor written by
            // ToJSON.
            JSONArray availibalePowerUps = obj.GetArray("PowerUps");

            foreach ( JSONValue value in availibalePowerUps )
            {
                PowerUp powerUp = PowerUp.Parse( value.Obj, false );
                level.AddAvailibalePowerUp( powerUp );
            }

            level.Board = GameBoard.Parse( obj.GetObject( "GameBoard" ) );

            return level;
        }

        private static string GetBackgroundName(int currentLevel)
        {

            LocationStaticData locationData = LocationDataBase.Instance.GetLocationStaticDataByLevel(currentLevel);

            // Example: a level whose location has LocationID 2 gets the name "background 2".
            string localizedBackground = string.Format(LOCATION__BACKGROUND_FORMAT, locationData.LocationID);

            return localizedBackground;
        }


        public int GetStarPoints( int stars )
        {
            if ( _starsPoints.ContainsKey( stars ) )
            {
                return _starsPoints[ stars ];
            }

            return 0;
        }

        public IEnumerable<KeyValuePair<int, int>> GetStarsPoints()
        {
            return _starsPoints;
        }

        public KeyValuePair<int, int> GetMaximumStarPoints()
        {
            return _maximumStarPoints;
        }

        /// <summary>
        /// Stars outside 1 to 3 are ignored. The maximum follows the highest points seen, with ties
        /// going to the later call, and lowering a star does not lower the recorded maximum.
        /// Example: setting 1→100, 2→200 and 3→300 leaves (3, 300).
        /// </summary>
        public void SetStarPoints( int stars, int points )
        {
            if ( stars < 1 || stars > 3 )
            {
                return;
            }

            if ( points >= _maximumStarPoints.Value )
            {
                _maximumStarPoints = new KeyValuePair<int, int>( stars, points );
            }

            if ( !_starsPoints.ContainsKey( stars ) )
            {
                _starsPoints.Add( stars, points );
            }
            else
            {
                _starsPoints[ stars ] = points;
            }
        }

        public void AddAvailibalePowerUp( PowerUp powerUp )
        {
            // Contains uses PowerUp equality, so an equal power-up is stored only once.
            if ( !_availibalePowerUps.Contains( powerUp ) )
            {
                _availibalePowerUps.Add( powerUp );
            }
        }

        public void RemoveAvailibalePowerUp( PowerUp powerUp )
        {
            if ( _availibalePowerUps.Contains( powerUp ) )
            {
                _availibalePowerUps.Remove( powerUp );
            }
        }

        /// <summary>
        /// This check matches on type alone, while Add and Remove go by Contains.
        /// </summary>
        public bool ContainsAvailibalePowerUp( PowerUpType powerUp )
        {
            return _availibalePowerUps.FindIndex( x => x.Type == powerUp ) >= 0;
        }

        public IEnumerable<PowerUp> GetAvailibalePowerUps()
        {
            return _availibalePowerUps;
        }

        public PowerUp GetAvailibalePowerUp( PowerUpType type )
        {
            return _availibalePowerUps.Find( x => x.Type == type );
        }

        public void AddAvailibaleBoost( Boost boost )
        {
            if ( !_availibaleBoosts.Contains( boost ) )
            {
                _availibaleBoosts.Add( boost );
            }
        }

        public void RemoveAvailibaleBoost( Boost boost )
        {
            if ( _availibaleBoosts.Contains( boost ) )
            {
                _availibaleBoosts.Remove( boost );
            }
        }

        public bool ContainsAvailibaleBoost( GameBoostType boostType )
        {
            return _availibaleBoosts.FindIndex( x => x.Type == boostType ) >= 0;
        }

        public IEnumerable<Boost> GetAvailibaleBoosts()
        {
            return _availibaleBoosts;
        }

        public Boost GetAvailibaleBoost( GameBoostType type )
        {
            return _availibaleBoosts.Find( x => x.Type == type );
        }


        public override string ToString()
        {
            return ToJSON().ToString();
        }

        /// <summary>
        /// Writes the keys that Parse reads, plus Background, which Parse ignores. Boosts are not
        /// written.
        /// </summary>
        public JSONObject ToJSON()
        {
            //VALUES
            JSONObject currentObj = new JSONObject();

            currentObj.Add( "ID", ID );
            currentObj.Add( "Type", Type.ToString() );
            currentObj.Add( "Goal", Goal.ToString() );

            currentObj.Add( "Balls", BallsCount );
            currentObj.Add( "Hard", HardAttempts );

            currentObj.Add( "Background", this.Background == null ? new JSONObject() : this.Background.ToJSON() );

            JSONObject obj = currentObj;

            //STARS
            JSONObject stars = new JSONObject();
            foreach ( KeyValuePair<int, int> pair in _starsPoints )
            {
                // The "D" format writes plain digits such as "1", which match the int.Parse in
                // Parse.
                stars.Add( pair.Key.ToString( "D" ), pair.Value );
            }

            obj.Add( "Stars", stars );

            // POWERS

            JSONArray powerups = new JSONArray();

            int count = _availibalePowerUps.Count;
            for ( int i = 0; i < count; ++i )
            {
                powerups.Add( _availibalePowerUps[ i ].ToJSON() );
            }

            obj.Add( "PowerUps", powerups );

            obj.Add( "GameBoard", Board.ToJSON() );

            return obj;
        }

        /// <summary>
        /// Checks run in order and throw ArgumentException at the first failure, so true is
        /// returned only when every check passes.
        /// </summary>
        public bool Validate()
        {
            if ( BallsCount <= 0 )
            {
                throw new ArgumentException( "Balls count need be most zero!" );
            }

            if (Background == null)
            {
                throw new ArgumentException("Background should be determinated!");
            }

            StarsPointsValidate();

            // Normal levels validate the board without a nest. Rotate levels pass the first bird
            // nest on the board, and First throws when there is none. Other types skip board
            // validation.
            if ( Type == LevelType.Normal )
            {
                Board.Validate( false, null );
            }
            else if ( Type == LevelType.Rotate )
            {
                BirdNest birdNest = ( BirdNest )Board.GetElements( true ).First( x => x is BirdNest );
                Board.Validate( true, birdNest );
            }

            // A Cages goal needs exactly MAX_BIRD_CAGES cages, the same count that
            // GoalElementsCount reports.
            if ( Goal == LevelGoal.Cages )
            {
                int count = Board.GetElements( true ).Count( x => x is BirdCage );
                if ( count != MAX_BIRD_CAGES )
                {
                    throw new ArgumentException( "Count of bird cages should be equal 6!" );
                }
            }
            return true;
        }

        /// <summary>
        /// Each threshold must be positive and greater than the one enumerated before it. Example:
        /// 100, 200, 300 passes, while 100, 100, 300 throws. A seeded 0 left from the constructor
        /// also throws, so every star must be set before validating.
        /// </summary>
        private bool StarsPointsValidate()
        {
            int lastPoints = 0;
            foreach ( KeyValuePair<int, int> pair in _starsPoints )
            {
                if ( pair.Value <= 0 )
                {
                    throw new ArgumentException( "Star point cannot be negative or equal zero" );
                }

                if ( lastPoints >= pair.Value )
                {
                    throw new ArgumentException( "Value for previous star cannot be most value for next star" );
                }

                lastPoints = pair.Value;
            }

            return true;
        }

        /// <summary>
        /// Reads the second space-separated token as the level number. Example: "Level 12" gives
        /// 12, while "12" or "Level x" gives -1.
        /// </summary>
        public static int GetLevelNumber(string levelID)
        {
            string[] values = levelID.Split(' ');

            int levelValue;

            if (values.Length > 1 && int.TryParse( values[1], out levelValue ))
            {
                return levelValue;
            }

            return -1;
        }
    }
}
