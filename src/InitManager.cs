using UnityEngine;
using UnityEngine.SceneManagement;

namespace EVDARIA.WordTraveler {
    /// <summary>
    /// Start of scene 0: keeps its root object, with the managers on it, across scene loads and opens
    /// the title once the data is ready.
    /// </summary>
    public class InitManager : MonoBehaviour {
        private bool _titleLoaded;

        public void Awake() {
            DontDestroyOnLoad(gameObject);
        }

        public void Update() {
            if (_titleLoaded || !DataManager.Instance.IsReady) {
                return;
            }

            _titleLoaded = true;
            SceneManager.LoadScene("02_Title");
        }
    }
}
