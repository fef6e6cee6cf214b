// Stand-in for Voxel Busters' Native Plugins (VoxelBusters.NativePlugins), the phone's own UI: a
// toast is printed; the rate-my-app prompt never shows.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins {
    public enum eToastMessageLength { SHORT, LONG }

    public static class NPBinding {
        public static readonly UI UI = new UI();
    }

    public class UI {
        public void ShowToast(string message, eToastMessageLength length) => Console.WriteLine("Toast: " + message);
    }

    public class RateMyApp : MonoBehaviour { }
}
