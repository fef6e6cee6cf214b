// Stand-in for the EasyLayout UI layout package: nothing is drawn here, so there is nothing to lay out.
using UnityEngine;

namespace EasyLayout {
    public class EasyLayout : MonoBehaviour {
        public void UpdateLayout() { }
    }
}
