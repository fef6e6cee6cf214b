/*
 * Holds the game's shared state: a GameData record of clues, hints, progress and flags, plus pack
 * and level lists built from two JSON text assets. Start first fills GameData with empty defaults.
 * It loads saved values through ES2 only when the InitRunComplete key exists, then repairs null or
 * out-of-range fields. It builds Packs before Levels, because each level's points are read from
 * its pack, and only then sets IsReady. Every storage key is PREFIX followed by a field name, and
 * Save writes fields back under the same keys, including on application quit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace EVDARIA.WordTraveler {
    public class DataManager : Singleton<DataManager> {
        /// <summary>
        /// Fixed leading part of every ES2 key used by Start, Load and Save; changing it leaves
        /// values stored under the previous keys unread.
        /// </summary>
        private const string PREFIX = "GameData?encrypt=true&encryptiontype=obfuscate&password=YOUR_PASSWORD&tag=";

        public GameData GameData;
        public List<Pack> Packs     = new List<Pack>();
        public List<Level> Levels   = new List<Level>();

        [Header( "Packs and Levels" )]
        public TextAsset PacksJson;
        public TextAsset LevelsJson;
        /// <summary>
        /// Holds a pack id, matched against Pack.id and Level.packId by the completion screens.
        /// </summary>
        public int CurrentPack;
        /// <summary>
        /// Holds a level's position inside the current pack, matched against Level.levelInPack
        /// rather than Level.id.
        /// </summary>
        public int CurrentLevel;

        [Header( "Hints and Clues" )]
        public int MinutesBetweenFreeItems;

        /// <summary>
        /// Becomes true only at the end of Start, after loading, repair and list building, and is
        /// never set back to false.
        /// </summary>
        public bool IsReady {
            get; private set;
        }

        public void Start() {
            // Defaults are set before loading so that any field whose key is absent from storage
            // still holds a usable value.
            GameData.Clues              = new Dictionary<string, int>();
            GameData.LevelsWithClues    = new List<int>();
            GameData.Hints              = new Dictionary<string, int>();
            GameData.HintsPerLevel      = new Dictionary<string, int>();
            // Unset share times are stored as the text of DateTime.MinValue, the earliest
            // representable date.
            GameData.FreeClueTime       = DateTime.MinValue.ToString();
            GameData.FbClueTime         = DateTime.MinValue.ToString();
            GameData.FreeHintTime       = DateTime.MinValue.ToString();
            GameData.FbHintTime         = DateTime.MinValue.ToString();
            GameData.TransactionIds     = new List<string>();
            GameData.SoundOn		    = true;

            // On a first run this key is absent, so nothing is loaded and the defaults above
            // stand.
            if (ES2.Exists( PREFIX + "InitRunComplete" )) {
                Load();
            }

            // Repair runs after Load because loaded values may be null, negative or too short.
            CheckCorruputData();
            SetupPacks();
            SetupLevels();

            IsReady = true;
        }

        public void OnApplicationQuit() {
            Save();
        }

        /// <summary>
        /// Repairs GameData in place. Null collections become empty, negative counts become 0, and
        /// empty time strings become DateTime.MinValue text. Progress is made to hold at least two
        /// entries, neither of them zero.
        /// </summary>
        private void CheckCorruputData() {
            // Clues is always set
            if (GameData.Clues == null) {
                GameData.Clues = new Dictionary<string, int>();
            }

            if (GameData.CluesAvailable < 0) {
                GameData.CluesAvailable = 0;
            }

            if (GameData.LevelsWithClues == null) {
                GameData.LevelsWithClues = new List<int>();
            }

            if (string.IsNullOrEmpty(GameData.FreeClueTime)) {
                GameData.FreeClueTime = DateTime.MinValue.ToString();
            }

            if (string.IsNullOrEmpty( GameData.FbClueTime)) {
                GameData.FbClueTime = DateTime.MinValue.ToString();
            }

            // Hints is always set
            if (GameData.Hints == null) {
                GameData.Hints = new Dictionary<string, int>();
            }

            if (GameData.HintsAvailable < 0) {
                GameData.HintsAvailable = 0;
            }

            if (GameData.HintsPerLevel == null) {
                GameData.HintsPerLevel = new Dictionary<string, int>();
            }

            if (string.IsNullOrEmpty(GameData.FreeHintTime)) {
                GameData.FreeHintTime = DateTime.MinValue.ToString();
            }

            if (string.IsNullOrEmpty( GameData.FbHintTime)) {
                GameData.FbHintTime = DateTime.MinValue.ToString();
            }

            // Transactions is always set
            if (GameData.TransactionIds == null) {
                GameData.TransactionIds = new List<string>();
            }

            // The completion screens read Progress[0] and Progress[1] directly, so an array of
            // length 0 or 1 is replaced by {1, 1}; longer arrays are kept as they are.
            if (GameData.Progress == null || GameData.Progress.Length <= 1) {
                GameData.Progress = new int[2] { 1, 1 };
            }

            // Only a zero entry is raised to 1; a negative entry passes through unchanged.
            if (GameData.Progress[0] == 0) {
                GameData.Progress[0] = 1;
            }

            if (GameData.Progress[ 1 ] == 0) {
                GameData.Progress[ 1 ] = 1;
            }
        }

        /// <summary>
        /// Each field is read only when its own key exists, so a field never saved keeps the value
        /// set in Start.
        /// </summary>
        private void Load() {
            // ** Clues **
            if (ES2.Exists( PREFIX + "CluesAvailable")) {
                GameData.CluesAvailable = ES2.Load<int>( PREFIX + "CluesAvailable" );
            }

            if (ES2.Exists( PREFIX + "Clues")) {
                GameData.Clues = ES2.LoadDictionary<string,int>( PREFIX + "Clues" );
            }

            if (ES2.Exists( PREFIX + "LevelsWithClues")) {
                GameData.LevelsWithClues = ES2.LoadList<int>( PREFIX + "LevelsWithClues" );
            }

            if (ES2.Exists( PREFIX + "FreeClueTime" )) {
                GameData.FreeClueTime = ES2.Load<string>( PREFIX + "FreeClueTime" );
            }

            if (ES2.Exists( PREFIX + "FbClueTime" )) {
                GameData.FbClueTime = ES2.Load<string>( PREFIX + "FbClueTime" );
            }

            // ** Hints **
            if (ES2.Exists( PREFIX + "HintsAvailable")) {
                GameData.HintsAvailable = ES2.Load<int>( PREFIX + "HintsAvailable" );
            }

            if (ES2.Exists( PREFIX + "Hints")) {
                GameData.Hints = ES2.LoadDictionary<string,int>( PREFIX + "Hints" );
            }

            if (ES2.Exists( PREFIX + "HintsPerLevel")) {
                GameData.HintsPerLevel = ES2.LoadDictionary<string,int>( PREFIX + "HintsPerLevel" );
            }

            if (ES2.Exists( PREFIX + "FreeHintTime" )) {
                GameData.FreeHintTime = ES2.Load<string>( PREFIX + "FreeHintTime" );
            }

            if (ES2.Exists( PREFIX + "FbHintTime" )) {
                GameData.FbHintTime = ES2.Load<string>( PREFIX + "FbHintTime" );
            }

            // ** Progress **
            if (ES2.Exists( PREFIX + "Progress")) {
                GameData.Progress = ES2.LoadArray<int>( PREFIX + "Progress" );
            }

            // ** Misc **
            if (ES2.Exists( PREFIX + "TransactionIds")) {
                GameData.TransactionIds = ES2.LoadList<string>( PREFIX + "TransactionIds" );
            }

            if (ES2.Exists( PREFIX + "InitRunComplete")) {
                GameData.InitRunComplete = ES2.Load<bool>( PREFIX + "InitRunComplete" );
            }

            if (ES2.Exists( PREFIX + "InitHelpComplete")) {
                GameData.InitHelpComplete = ES2.Load<bool>( PREFIX + "InitHelpComplete" );
            }

            if (ES2.Exists( PREFIX + "SoundOn")) {
                GameData.SoundOn = ES2.Load<bool>( PREFIX + "SoundOn" );
            }

            if (ES2.Exists( PREFIX + "Rated")) {
                GameData.Rated = ES2.Load<bool>( PREFIX + "Rated" );
            }

            // this is to convert old structures to new
            if (GameData.Clues != null && GameData.Clues.Count > 0) {
                GameData.CluesAvailable = GameData.Clues.Count( c => c.Value == 1 );
                GameData.Clues = new Dictionary<string,int>();

                ES2.Save( GameData.CluesAvailable, PREFIX + "CluesAvailable" );
            }

            // this is to convert old structures to new
            if (GameData.Hints != null && GameData.Hints.Count > 0) {
                GameData.HintsAvailable = GameData.Hints.Count( h => h.Value == 1 );
                GameData.Hints = new Dictionary<string,int>();

                ES2.Save( GameData.HintsAvailable, PREFIX + "HintsAvailable" );
            }
        }

        /// <summary>
        /// Called on quit and by the completion screens after rewards or progress changes; it
        /// writes nothing until ES2 reports itself initialised.
        /// </summary>
        public void Save() {
            if (!ES2.initialised)
                return;

            // ** Clues **
            ES2.Save( GameData.CluesAvailable, PREFIX + "CluesAvailable" );
            ES2.Save( GameData.LevelsWithClues, PREFIX + "LevelsWithClues" );
            ES2.Save( GameData.FreeClueTime, PREFIX + "FreeClueTime" );
            ES2.Save( GameData.FbClueTime, PREFIX + "FbClueTime" );

            // ** Hints **
            ES2.Save( GameData.HintsAvailable, PREFIX + "HintsAvailable" );
            ES2.Save( GameData.HintsPerLevel, PREFIX + "HintsPerLevel" );
            ES2.Save( GameData.FreeHintTime, PREFIX + "FreeHintTime" );
            ES2.Save( GameData.FbHintTime, PREFIX + "FbHintTime" );

            // ** Progress **
            ES2.Save( GameData.Progress, PREFIX + "Progress" );

            // ** Misc **
            ES2.Save( new List<string>(), PREFIX + "TransactionIds" );
            ES2.Save( GameData.InitRunComplete, PREFIX + "InitRunComplete" );
            ES2.Save( GameData.InitHelpComplete, PREFIX + "InitHelpComplete" );
            ES2.Save( GameData.SoundOn, PREFIX + "SoundOn" );
            ES2.Save( GameData.Rated, PREFIX + "Rated" );
        }

        /// <summary>
        /// Builds Packs from PacksJson only while the list is empty, so an existing list is kept
        /// and repeated calls add nothing.
        /// </summary>
        private void SetupPacks() {
            if (Packs.Count > 0)
                return;

            var tempPacks = JsonMapper.ToObject<PackData[]>( PacksJson.text );

            foreach (var pack in tempPacks) {
                var p = new Pack {
                    id      = pack.id,
                    name    = pack.name,
                    size    = pack.size,
                    points  = pack.points,
                    sprite  = Resources.Load<Sprite>( "Packages/" + pack.file )
                };

                Packs.Add(p);
            }
        }

        /// <summary>
        /// Builds Levels only while the list is empty. Each level is numbered within its pack by
        /// walking the JSON in order: the counter restarts at 1 whenever packId differs from the
        /// previous entry's. Entries of one pack must therefore be contiguous; packIds 1,1,1,2,2
        /// give levelInPack 1,2,3,1,2.
        /// </summary>
        private void SetupLevels() {
            if (Levels.Count > 0)
                return;

            var tempLevels = JsonMapper.ToObject<LevelData[]>( LevelsJson.text );
            var oldId = 0;
            var levelInPack = 0;

            foreach (var level in tempLevels) {
                var ld = new Level {
                    id          = level.id,
                    packId      = level.packId,
                    letters     = level.letters,
                    clue        = level.category,
                    words       = level.words.Split(',').ToList()
                };

                if (oldId != ld.packId) {
                    levelInPack = 1;
                } else {
                    levelInPack++;
                }

                ld.levelInPack = levelInPack;

                oldId = ld.packId;

                // Packs must already be built here, because each level looks up its pack by
                // packId.
                var pack = Packs.Find(p => p.id == ld.packId);
                switch (pack.id) {
                    case 1:
                    case 2:
                        // Points use integer division: packs 1 and 2 give a tenth of pack points
                        // and others a twentieth, so a 150-point pack gives 15 or 7 per level.
                        ld.points = pack.points / 10;
                        break;
                    default:
                        ld.points = pack.points / 20;
                        break;
                }

                Levels.Add(ld);
            }
        }
    }

    /// <summary>
    /// Shape of one PacksJson entry as mapped by LitJson; SetupPacks copies id, name, size and
    /// points, and uses file to load the sprite.
    /// </summary>
    public class PackData {
        public int id {
            get; set;
        }
        public string name {
            get; set;
        }
        public string region {
            get; set;
        }
        public string country {
            get; set;
        }
        public int size {
            get; set;
        }
        public string file {
            get; set;
        }
        public int points {
            get; set;
        }
    }

    /// <summary>
    /// Shape of one LevelsJson entry; words holds a comma-separated list, and category becomes the
    /// level's clue.
    /// </summary>
    public class LevelData {
        public int id {
            get; set;
        }
        public int packId {
            get; set;
        }
        public string words {
            get; set;
        }
        public string letters {
            get; set;
        }
        public string category {
            get; set;
        }
    }

    /// <summary>
    /// Persisted player state, held in DataManager.GameData; Start, Load and CheckCorruputData set
    /// every reference field before any other code reads it.
    /// </summary>
    [Serializable]
    public class GameData {
        [Header( "Clues" )]
        public int                      CluesAvailable;
        public Dictionary<string, int>  Clues;
        public List<int>                LevelsWithClues;

        [Header( "Hints" )]
        public int                      HintsAvailable;
        public Dictionary<string, int>  Hints;
        public Dictionary<string, int>  HintsPerLevel;

        [Header( "Misc" )]
        public int[]                    Progress;
        public List<string>             TransactionIds;
        public bool                     InitRunComplete;
        public bool                     InitHelpComplete;
        public bool                     SoundOn;
        public bool                     Rated;
        [Header( "Share Times" )]
        public string                   FreeClueTime;
        public string                   FbClueTime;
        public string                   FreeHintTime;
        public string                   FbHintTime;
    }
}
