// Stand-in for the rating-prompt plugin's AppraterScript, for running the game's scripts without Unity.
// It shows no prompt: it counts the requests, which the host or a test reads.
using UnityEngine;

public class AppraterScript
{
    static AppraterScript sharedController;

    public string AppId;

    /// <summary>
    /// How often the rating prompt was asked for.
    /// </summary>
    public static int RaterPopupRequests;

    public static AppraterScript SharedController()
    {
        if (sharedController == null)
            sharedController = new AppraterScript();
        return sharedController;
    }

    public static void ShowRaterPopup()
    {
        RaterPopupRequests++;
        Debug.Log("Rating prompt requested for app " + SharedController().AppId);
    }
}
