/*
 * Two helpers: a replace of only the first ordinal match of a string, and a pass-through to
 * Unity's Debug.Log.
 */
using UnityEngine;

namespace EVDARIA.WordTraveler {
    /// <summary>
    /// Small text and logging helpers.
    /// </summary>
    public static class Utilities {
        public static string ReplaceFirstOccurrance(string text, string search, string replace) {
            int index = text.IndexOf(search, System.StringComparison.Ordinal);
            if (index < 0) {
                return text;
            }
            // For instance, ("a-b-c", "-", "+") finds index 1 and gives "a+b-c". With an empty
            // search, IndexOf gives 0, so the replacement is put in front.
            return text.Substring(0, index) + replace + text.Substring(index + search.Length);
        }

        public static void Log(string message) {
            Debug.Log(message);
        }
    }
}
