// Settings of the stand-ins in stubs/ (not part of Unity or of any plugin): the host sets them from its options.
public static class StandInSettings
{
    public static string PersistentDataPath = "./persistent";
    public static bool Offline;
    public static bool SignInRefused;
    public static string AdResult = "Finished";
    public static string PrivacyUrl;
    public static bool Android;
    public static bool DebugBuild;
}
