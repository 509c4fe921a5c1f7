using UnityEngine;

/// <summary>
/// Plain stand-in for sign-in: the player's Facebook account. The player is never signed in here, so there is no head
/// portrait.
/// </summary>
public class FacebookHelper
{
    private static FacebookHelper _instance;
    public static FacebookHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FacebookHelper();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Null: no signed-in player, no portrait.
    /// </summary>
    public Sprite GetUserHeadPortrait()
    {
        return null;
    }
}
