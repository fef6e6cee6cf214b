using UnityEngine;

namespace EVDARIA.WordTraveler {
    /// <summary>
    /// Base of every manager: Instance is the live T in the loaded scenes, or null when there is none.
    /// It creates nothing.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
        private static T _instance;

        public static T Instance {
            get {
                // A destroyed object compares equal to null, so a scene load makes it look again.
                if (_instance == null) {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }
    }
}
