using UnityEngine;

/// <summary>
/// Whether the device has a network connection.
/// </summary>
public static class InternetChecker
{
    public static bool Status()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
