/*
 * Turns steps of play into Unity Analytics custom events. Each method sends one event named after
 * itself with a small dictionary: the level id for level events, the word as well for a hint, and
 * the source for FBShare. The result of CustomEvent is discarded, so callers never learn whether
 * an event failed.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace EVDARIA.WordTraveler {
    /// <summary>
    /// Sends one custom event for each step of play that is tracked.
    /// </summary>
    public class AnalyticsManager : Singleton<AnalyticsManager> {
        public void StartLevel(int levelId) {
            Analytics.CustomEvent("StartLevel", new Dictionary<string, object> { { "levelId", levelId } });
        }

        public void UsedHint(int levelId, string word) {
            Analytics.CustomEvent("UsedHint", new Dictionary<string, object> { { "levelId", levelId }, { "word", word } });
        }

        public void UsedClue(int levelId) {
            Analytics.CustomEvent("UsedClue", new Dictionary<string, object> { { "levelId", levelId } });
        }

        public void LevelCompleted(int levelId) {
            Analytics.CustomEvent("LevelCompleted", new Dictionary<string, object> { { "levelId", levelId } });
        }

        public void FBShare(string source) {
            Analytics.CustomEvent("FBShare", new Dictionary<string, object> { { "source", source } });
        }
    }
}
