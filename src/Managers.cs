using UnityEngine;

// Sign-in is a service that is not rebuilt: the start sets the signed-in user.
public class LoginManager : Singleton<LoginManager>
{
    public string UserName;
    public string UserEmail;
    public string UserNickname;
    public string Password;
}

// Billing is not rebuilt: with no paid plan there are no slots, and nothing in the program raises them.
public class SubscriptionManager : Singleton<SubscriptionManager>
{
    public int MaxSelectedItems;
    public int SelectedItemsCount;
}

public class LauncherAutoUpdater : Singleton<LauncherAutoUpdater>
{
    public string GetDownloadedVersion()
    {
        return Application.version;
    }
}
