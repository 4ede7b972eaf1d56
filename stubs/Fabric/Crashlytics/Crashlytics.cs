// Stand-in for Fabric.Crashlytics, a crash-report service: each report is written to the log instead of being sent.
using System.Diagnostics;

namespace Fabric.Crashlytics;

public static class Crashlytics
{
    public static void RecordCustomException(string name, string reason, StackTrace stackTrace) =>
        UnityEngine.Debug.Log("Crashlytics: " + name + ": " + reason);
}
