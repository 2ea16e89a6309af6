using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance;

    private void Awake()
    {
        // Only the first instance sets the shared reference; later ones leave it untouched and
        // stay alive.
        if (!instance)
        {
            instance = this;
        }
    }

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void SendEvent(string eventName, object param)
    {
        AnalyticsResult result = Analytics.SendEvent(eventName, param); //Used to send a single attribute data
        // Wraps the value keyed by the event name: ("coins", 10) sends {coins: 10}.
        AnalyticsResult result2 = Analytics.CustomEvent(eventName, new Dictionary<string, object>(){
            {eventName,param}
        }); //Used to send custom events with multiple attributes
        Debug.Log("Event : " + eventName + " Status : " + result);
        Debug.Log("Event : Second Event  Status : " + result2);
    }
}
