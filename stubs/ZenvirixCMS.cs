// Stand-in for the app's CMS/ad service ZenvirixCMS, which is not rebuilt: an action is only logged.
using UnityEngine;

public class ZenvirixCMS
{
    public static readonly ZenvirixCMS Instance = new ZenvirixCMS();

    public void StartCMSAction(string action)
    {
        Debug.Log("CMS action: " + action);
    }
}
