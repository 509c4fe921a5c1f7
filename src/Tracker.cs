/*
 * Turns analytics calls into log lines. Each public Track method passes its own name and its
 * arguments to Log, which writes one Debug.Log line shaped like a call, for example
 * "Tracker.TrackOpenLS(a)". Award lists are first turned into one bracketed string by
 * FormatAwards. No method keeps or reads any state, so calls can come in any order and their only
 * effect is the log line.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Analytics events. Analytics is outside this project: each event logs one line with its name
/// and arguments.
/// </summary>
public class Tracker
{
    /// <summary>
    /// Created on first read of Instance and then kept for the whole run.
    /// </summary>
    private static Tracker _instance;
    public static Tracker Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Tracker();
            }
            return _instance;
        }
    }

    /// <summary>
    /// string.Join calls ToString on each argument and joins them with ", ", so a null argument
    /// shows as an empty slot, as in "Tracker.Track(a, , c)".
    /// </summary>
    private static void Log(string name, params object[] args)
    {
        Debug.Log("Tracker." + name + "(" + string.Join(", ", args) + ")");
    }

    /// <summary>
    /// A null list prints "null" and an empty list prints "[]", so the two stay apart in the log.
    /// Each item prints through SystemAwardItem.ToString as type:subTypexnum.
    /// </summary>
    private static string FormatAwards(List<SystemAwardItem> awards)
    {
        return awards == null ? "null" : "[" + string.Join(", ", awards) + "]";
    }

    /// <summary>
    /// Every method below follows this pattern: the first argument of Log is the method's own name,
    /// and the rest are its arguments in order.
    /// </summary>
    public void Track(string arg1, string arg2, string arg3)
    {
        Log("Track", arg1, arg2, arg3);
    }

    public void TrackBalloonPanel(string arg1, string arg2, string arg3, string arg4, string arg5)
    {
        Log("TrackBalloonPanel", arg1, arg2, arg3, arg4, arg5);
    }

    public void TrackBeachChallenge(int arg1, string arg2)
    {
        Log("TrackBeachChallenge", arg1, arg2);
    }

    public void TrackBeachGuide(string arg1, string arg2, string arg3)
    {
        Log("TrackBeachGuide", arg1, arg2, arg3);
    }

    public void TrackBeachPartyGotEnergy(string arg1, string arg2, string arg3)
    {
        Log("TrackBeachPartyGotEnergy", arg1, arg2, arg3);
    }

    public void TrackBeachPartyInfo(string arg1, string arg2)
    {
        Log("TrackBeachPartyInfo", arg1, arg2);
    }

    public void TrackBeachPartyPanel(string arg1)
    {
        Log("TrackBeachPartyPanel", arg1);
    }

    public void TrackBeachPertyHowToPlay(string arg1)
    {
        Log("TrackBeachPertyHowToPlay", arg1);
    }

    public void TrackCloseActivity(string arg1, string arg2, string arg3)
    {
        Log("TrackCloseActivity", arg1, arg2, arg3);
    }

    public void TrackCrashReport(string arg1, string arg2, string arg3, string arg4)
    {
        Log("TrackCrashReport", arg1, arg2, arg3, arg4);
    }

    public void TrackEnterBeachMap(string arg1)
    {
        Log("TrackEnterBeachMap", arg1);
    }

    public void TrackGetDuck(string arg1, string arg2, string arg3)
    {
        Log("TrackGetDuck", arg1, arg2, arg3);
    }

    public void TrackGetDuckRewards(string arg1)
    {
        Log("TrackGetDuckRewards", arg1);
    }

    /// <summary>
    /// Only the list is formatted first. Without FormatAwards the list would print as its type name
    /// rather than its items. For example, (3, 2, one item with num 5) logs
    /// "Tracker.TrackGetIceRewards(3, 2, [type:subTypex5])".
    /// </summary>
    public void TrackGetIceRewards(int arg1, int arg2, List<SystemAwardItem> arg3)
    {
        Log("TrackGetIceRewards", arg1, arg2, FormatAwards(arg3));
    }

    public void TrackGotBalloonBomb(string arg1, string arg2, string arg3, string arg4)
    {
        Log("TrackGotBalloonBomb", arg1, arg2, arg3, arg4);
    }

    public void TrackGotBalloonRewards(string arg1, string arg2, string arg3, string arg4)
    {
        Log("TrackGotBalloonRewards", arg1, arg2, arg3, arg4);
    }

    public void TrackGotBeachRewards(string arg1)
    {
        Log("TrackGotBeachRewards", arg1);
    }

    public void TrackGotLSRewards(string arg1, string arg2)
    {
        Log("TrackGotLSRewards", arg1, arg2);
    }

    /// <summary>
    /// Enum arguments print by their member name through ToString, not as numbers.
    /// </summary>
    public void TrackIceTruckPanel(int arg1, TrackFoodTruckPanelActionType arg2, TrackFoodTruckPanelOpenType arg3)
    {
        Log("TrackIceTruckPanel", arg1, arg2, arg3);
    }

    public void TrackLSPanel(string arg1, string arg2, string arg3)
    {
        Log("TrackLSPanel", arg1, arg2, arg3);
    }

    public void TrackOpenBalloon(string arg1, string arg2, string arg3)
    {
        Log("TrackOpenBalloon", arg1, arg2, arg3);
    }

    /// <summary>
    /// With no arguments, the params array is empty and the line ends in "()".
    /// </summary>
    public void TrackOpenBeachParty()
    {
        Log("TrackOpenBeachParty");
    }

    public void TrackOpenDuck(string arg1)
    {
        Log("TrackOpenDuck", arg1);
    }

    public void TrackOpenIceTruck(int arg1)
    {
        Log("TrackOpenIceTruck", arg1);
    }

    public void TrackOpenLS(string arg1)
    {
        Log("TrackOpenLS", arg1);
    }

    public void TrackOpenPiggyBank()
    {
        Log("TrackOpenPiggyBank");
    }

    public void TrackOpenToyCar(string arg1, string arg2)
    {
        Log("TrackOpenToyCar", arg1, arg2);
    }

    /// <summary>
    /// Int arguments print in decimal, as "Tracker.TrackPiggyBankPanel(1, 2)" for (1, 2).
    /// </summary>
    public void TrackPiggyBankPanel(int arg1, int arg2)
    {
        Log("TrackPiggyBankPanel", arg1, arg2);
    }

    public void TrackPiggyClick(int arg1, int arg2, int arg3)
    {
        Log("TrackPiggyClick", arg1, arg2, arg3);
    }

    /// <summary>
    /// A bool prints as True or False.
    /// </summary>
    public void TrackSyncChoose(bool arg1, string arg2, string arg3)
    {
        Log("TrackSyncChoose", arg1, arg2, arg3);
    }

    public void TrackTechLog(string arg1)
    {
        Log("TrackTechLog", arg1);
    }

    public void TrackToyCarGotAwarding(string arg1, string arg2, string arg3, string arg4)
    {
        Log("TrackToyCarGotAwarding", arg1, arg2, arg3, arg4);
    }

    public void TrackToyCarGotRedPillow(string arg1, string arg2, string arg3)
    {
        Log("TrackToyCarGotRedPillow", arg1, arg2, arg3);
    }

    public void TrackToyCarGotTeamRewards(string arg1, string arg2)
    {
        Log("TrackToyCarGotTeamRewards", arg1, arg2);
    }

    public void TrackToyCarMainPanel(string arg1, string arg2, string arg3, string arg4)
    {
        Log("TrackToyCarMainPanel", arg1, arg2, arg3, arg4);
    }

    public void TrackToyCarPanel(string arg1, string arg2, string arg3)
    {
        Log("TrackToyCarPanel", arg1, arg2, arg3);
    }

    public void TrackToyCarSelectCar(string arg1, string arg2, string arg3, string arg4)
    {
        Log("TrackToyCarSelectCar", arg1, arg2, arg3, arg4);
    }

    /// <summary>
    /// The enum prints by name and the bool as True or False, as in the other methods.
    /// </summary>
    public void TrackVisitFriends(VisitFriendType arg1, bool arg2)
    {
        Log("TrackVisitFriends", arg1, arg2);
    }
}
