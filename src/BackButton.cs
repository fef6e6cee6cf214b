using UnityEngine;
using UnityEngine.SceneManagement;

namespace EVDARIA.WordTraveler {
    /// <summary>
    /// The back key leaves the screen: the title quits, the others go one screen back.
    /// </summary>
    public class BackButton : Singleton<BackButton> {
        /// <summary>
        /// Set when the game was entered through Continue on the title, so back returns there.
        /// </summary>
        public bool PressedContinue;

        public void Update() {
            if (!Input.GetKeyDown(KeyCode.Escape)) {
                return;
            }

            switch (SceneManager.GetActiveScene().name) {
                case "02_Title":
                    Application.Quit();
                    break;
                case "03_Packs":
                    SceneManager.LoadScene("02_Title");
                    break;
                case "04_Levels":
                    SceneManager.LoadScene("03_Packs");
                    break;
                case "05_Game":
                    SceneManager.LoadScene(PressedContinue ? "02_Title" : "04_Levels");
                    break;
            }
        }
    }
}
