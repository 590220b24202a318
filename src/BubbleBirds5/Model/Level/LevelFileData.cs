/*
 * Describes a level file for listing and versioning: its ID, type, goal, file name, version,
 * difficulty, boosts, rewards and a level-number scheme. When built from a Level, it fingerprints
 * the level's JSON text with MD5 to form FileVersion. When parsed from JSON, it fills each field
 * with a default where one is missing. Equality and hashing use only type, goal, file name, ID and
 * version, so two entries with different boosts or rewards still compare equal.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.PowerUps;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using Assets;
using BubbleBirds5.Controller.Shop;

namespace BubbleBirds5.Model.Level
{
    public class LevelFileData
    {
        private const string DIFFICULTY_KEY = "Difficulty";
        private List<Boost> _availibaleBoosts;


        private LevelFileData()
        {
            _availibaleBoosts = new List<Boost>();
        }
        public LevelFileData( Level level )
            : this()
        {
            // Copies the identity fields and stores Boost.Clone() results rather than the level's
            // own Boost objects. Rewards, difficulty and scheme keep their defaults.
            LevelType = level.Type;
            LevelGoal = level.Goal;
            LevelID = level.ID;

            foreach ( Boost boost in level.GetAvailibaleBoosts() )
            {
                _availibaleBoosts.Add( boost.Clone() );
            }

            // The version is the MD5 of the level's full JSON text, written as 32 lowercase hex
            // characters through "x2". Any change to a serialized part of the level therefore
            // changes it.
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash( Encoding.UTF8.GetBytes( level.ToString() ) );
            StringBuilder md5String = new StringBuilder();
            int count = hash.Length;
            for ( int i = 0; i < count; ++i )
            {

                md5String.Append( hash[ i ].ToString( "x2" ) );
            }

            FileVersion = md5String.ToString();
        }

        public string LevelID { get; private set; }

        public LevelType LevelType { get; private set; }
        public LevelGoal LevelGoal { get; private set; }

        public List<BaseReward> LevelRewards { get; private set; }

        public LevelDifficulty LevelDifficulty { get; private set; }

        public string FileName { get; set; }
        public string FileVersion { get; private set; }

        public Dictionary<int, int> LevelScheme { get; private set; }

        /************************************************************************************/

        public static LevelFileData Parse( string str )
        {

            return Parse( JSONObject.Parse( str ) );
        }

        public static LevelFileData Parse(JSONObject obj)
        {
            // Any exception not handled below, such as a Type or Goal string that names no enum
            // member, makes the whole parse return null.
            try
            {
                LevelFileData data = new LevelFileData();

                data.FileName = obj.GetString( "FileName" );
                data.LevelType = (LevelType)Enum.Parse( typeof(LevelType), obj.GetString( "Type" ) );
                data.LevelGoal = (LevelGoal)Enum.Parse( typeof(LevelGoal), obj.GetString( "Goal" ) );

                data.LevelRewards = ParseRewards(obj);

                // Boosts are optional, and without the key the list stays empty.
                if ( obj.ContainsKey( "Boosts" ) )
                {
                    foreach ( JSONValue value in obj.GetArray( "Boosts" ) )
                    {
                        data._availibaleBoosts.Add( Boost.Parse( value.Obj ) );
                    }
                }

                // Fallbacks are LevelID "Level ###", for which GetLevelNumber gives -1, and
                // version "unknown". Difficulty falls back to Low on any failure.
                try
                {
                    data.LevelID = obj.GetString( "LevelID" );
                }
                catch ( ArgumentNullException )
                {
                    data.LevelID = "Level ###";
                }

                try
                {
                    data.FileVersion = obj.GetString( "Version" );
                }
                catch ( ArgumentNullException )
                {
                    data.FileVersion = "unknown";
                }

                try
                {
                    // The stored number is cast to int and then to the enum, matching the int that
                    // ToJSON writes.
                    data.LevelDifficulty = (LevelDifficulty)(int)obj.GetNumber(DIFFICULTY_KEY);
                }
                catch ( Exception )
                {
                    data.LevelDifficulty = LevelDifficulty.Low;
                }

                // LevelScheme stays null when the key is absent. Keys that parse to the same
                // number overwrite one another: "12" and "012" both land on 12, and the later one
                // wins.
                if ( obj.ContainsKey("LevelScheme") )
                {
                    JSONObject scheme = obj.GetObject( "LevelScheme" );

                    data.LevelScheme = new Dictionary<int, int>();

                    foreach ( KeyValuePair<string, JSONValue> pair in scheme )
                    {
                        int levelNumber = -1;
                        int.TryParse( pair.Key, out levelNumber );
                        if ( levelNumber != -1 )
                        {
                            if ( !data.LevelScheme.ContainsKey( levelNumber ) )
                            {
                                data.LevelScheme.Add(levelNumber, (int)pair.Value.Number);
                            }
                            else
                            {
                                data.LevelScheme[ levelNumber ] = (int)pair.Value.Number;
                            }
                        }
                    }
                }

                return data;
            }
            catch ( Exception )
            {
                return null;
            }
        }

        private static List<BaseReward> ParseRewards( JSONObject obj )
        {
            // Each entry becomes a BaseReward filled by ParseJSONReward. A missing Rewards key
            // gives an empty list, never null.
            List<BaseReward> rewards = new List<BaseReward>();
            if (obj.ContainsKey( "Rewards" ))
            {
                JSONArray array = obj.GetArray( "Rewards" );

                int count = array.Length;
                for ( int i = 0; i < count; ++i )
                {
                    BaseReward r = new BaseReward();
                    r.ParseJSONReward( array[ i ].Obj );
                    
                    rewards.Add( r );
                }
            }

            return rewards;
        }

        public bool ContainsAvailibaleBoost( GameBoostType boostType )
        {
            // Null entries in the boost list are skipped here.
            return _availibaleBoosts.FindIndex( x => ( x != null && x.Type == boostType )  ) >= 0;
        }

        public IEnumerable<Boost> GetAvailibaleBoosts()
        {
            return _availibaleBoosts;
        }

        public Boost GetAvailibaleBoost( GameBoostType type )
        {
            return _availibaleBoosts.Find( x => x.Type == type );
        }
        /************************************************************************************/

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        /// <summary>
        /// Rewards and LevelScheme are not written, so these do not survive a round trip.
        /// </summary>
        public JSONObject ToJSON()
        {
            JSONArray boosts = new JSONArray();

            int count = _availibaleBoosts.Count;
            for ( int i = 0; i < count; ++i )
            {
                boosts.Add( _availibaleBoosts[i].ToJSON() );
            }

            JSONObject obj = new JSONObject();

            obj.Add( "LevelID", LevelID );
            obj.Add( "Type", LevelType.ToString() );
            obj.Add( "Goal", LevelGoal.ToString() );
            obj.Add( "FileName", FileName );
            obj.Add( "Version", FileVersion );
            obj.Add( DIFFICULTY_KEY, (int)LevelDifficulty );
            obj.Add( "Boosts", boosts );

            return obj;
        }

        public override bool Equals( object obj )
        {
            LevelFileData data = obj as LevelFileData;
            if ( data == null )
            {
                return false;
            }
            return Equals( data );
        }

        protected bool Equals( LevelFileData other )
        {
            // Compares only type, goal, FileName, LevelID and FileVersion. GetHashCode combines
            // the same five fields, so equal objects hash alike.
            return LevelType == other.LevelType && LevelGoal == other.LevelGoal
                   && String.Equals( FileName, other.FileName ) && String.Equals( LevelID, other.LevelID )
                   && String.Equals( FileVersion, other.FileVersion );
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (int)LevelType;
                hashCode = ( hashCode * 397 ) ^ (int)LevelGoal;
                hashCode = ( hashCode * 397 ) ^ ( FileName != null ? FileName.GetHashCode() : 0 );
                hashCode = ( hashCode * 397 ) ^ ( LevelID != null ? LevelID.GetHashCode() : 0 );
                hashCode = ( hashCode * 397 ) ^ ( FileVersion != null ? FileVersion.GetHashCode() : 0 );
                return hashCode;
            }
        }

        public LevelFileData Clone()
        {
            // Boosts go through Boost.Clone one by one, but LevelRewards and LevelScheme are the
            // same collection objects as the original's, so changes to those collections show in
            // both.
            LevelFileData data = new LevelFileData
            {
                LevelID = LevelID,
                FileName = FileName, 
                LevelGoal = LevelGoal,
                LevelType = LevelType, 
                FileVersion = FileVersion,
                LevelRewards = LevelRewards,
                LevelDifficulty = LevelDifficulty,
                LevelScheme = LevelScheme,
            };

            int count = _availibaleBoosts.Count;
            for ( int i = 0; i < count; ++i )
            {
                data._availibaleBoosts.Add( _availibaleBoosts[ i ].Clone() );
            }

            return data;
        }

        public int GetLevelNumber()
        {
            // Expects LevelID to hold a second space-separated token. Example: "Level 12" gives
            // 12, and the parse default "Level ###" gives -1.
            string[] values = LevelID.Split(' ');

            int levelValue;

            if ( int.TryParse(values[1], out levelValue) )
            {
                return levelValue;
            }

            return -1;
        }
    }
}
