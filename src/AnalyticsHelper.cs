/*
 * Reports gameplay and screen events to Unity Analytics. Each public helper builds a new parameter
 * dictionary from the values it is given and passes it, with a fixed dotted event name, to
 * SendAnalyticsEvent. That method calls Analytics.CustomEvent and turns a failing result code into
 * a logged warning, so a failed send never stops the caller. The class has no fields, so the
 * helpers share no state and can be called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsHelper : MonoBehaviour
{
    /// <summary>
    /// Unity reports failure through the returned code rather than an exception. Each listed
    /// failure maps to a readable reason, Ok leaves the message null, and any code not listed also
    /// leaves it null, so that result is dropped without a log.
    /// </summary>
    private static void SendAnalyticsEvent(string eventName, Dictionary<string, object> eventParams)
    {
        var result = Analytics.CustomEvent(eventName, eventParams);
        string errorMessage = null;
        switch (result)
        {
        case AnalyticsResult.Ok:
            break;
        case AnalyticsResult.AnalyticsDisabled:
            errorMessage = "Analytics disabled";
            break;
        case AnalyticsResult.InvalidData:
            errorMessage = "Params contain invalid data";
            break;
        case AnalyticsResult.NotInitialized:
            errorMessage = "Analytics is not initialized at this time";
            break;
        case AnalyticsResult.SizeLimitReached:
            errorMessage = "Size limit reached for params";
            break;
        case AnalyticsResult.TooManyItems:
            errorMessage = "Too many params in request";
            break;
        case AnalyticsResult.TooManyRequests:
            errorMessage = "Too many requests for this user";
            break;
        case AnalyticsResult.UnsupportedPlatform:
            errorMessage = "Unsupported platform";
            break;
        }

        if (!string.IsNullOrEmpty(errorMessage))
        {
            Debug.LogWarningFormat("Failed to send analytics data for event {0}, reason: {1}", eventName, errorMessage);
        }
    }

    /// <summary>
    /// Builds a one-line text of the parameters. Null gives "&lt;empty&gt;" and an empty dictionary
    /// gives an empty string. For {"Name": "Menu"} the result is "Name = Menu, ", keeping the
    /// separator after the last entry.
    /// </summary>
    private static string EventParametersDescription(Dictionary<string, object> eventParams)
    {
        if (eventParams == null)
        {
            return "<empty>";
        }

        StringBuilder stringBuilder = new StringBuilder();
        foreach (KeyValuePair<string, object> entry in eventParams)
        {
            stringBuilder.AppendFormat("{0} = {1}, ", entry.Key, entry.Value.ToString());
        }
        return stringBuilder.ToString();
    }
    
    public static void TrainingStarted(Player player)
    {
        var eventName = "Training.Started";
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("CharacterName", player.NameIDE);
        // The enum is sent as its name string, not its number.
        eventParams.Add("ControllerType", player.inputDeviceType.ToString());
        SendAnalyticsEvent(eventName, eventParams);
    }

    public static void TrainingEnded(Player player, int roundNumber)
    {
        var eventName = "Training.Ended";
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("RoundNumber", roundNumber);
        eventParams.Add("LivesNumber", player.lives);
        SendAnalyticsEvent(eventName, eventParams);
    }
    
    public static void MultiplayerStarted(List<Player> players)
    {
        // This reads GlobalController.instance, so that instance must exist before this call.
        var useRemote = GlobalController.instance.useRemoteAsController;
        
        var eventName = "Multiplayer.Started";
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("PlayersCount", players.Count);
        eventParams.Add("UseRemote", useRemote);
        // A player of any other input type is counted in neither total. For example, three players
        // with one Device and one Controller give PlayersCount 3 and counts of 1 and 1.
        eventParams.Add("DeviceControllersCount", players.Count(p => p.inputDeviceType == InputHelper.InputDeviceTypes.Device));
        eventParams.Add("JoystickControllersCount", players.Count(p => p.inputDeviceType == InputHelper.InputDeviceTypes.Controller));
        SendAnalyticsEvent(eventName, eventParams);
    }

    public static void MultiplayerEnded(List<Player> players, int roundNumber)
    {
        var eventName = "Multiplayer.Ended";
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("PlayersCount", players.Count);
        eventParams.Add("RoundNumber", roundNumber);
        SendAnalyticsEvent(eventName, eventParams);
    }
    
    public static void OpenScreen(string screenName)
    {
        var eventName = "Open.Screen";
        var eventParams = new Dictionary<string, object>();
        eventParams.Add("Name", screenName);
        SendAnalyticsEvent(eventName, eventParams);
    }
}
