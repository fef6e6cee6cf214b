// Stand-in for Android Native Audio, the phone's sound pool: there is no pool here to release.
public static class AndroidNativeAudio {
    public static void releasePool() { }
}
