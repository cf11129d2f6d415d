/*
 * Pairs the listener that raised an event with a data object holding one string.
 */
using UnityEngine;

[System.Serializable]
public class EventInfo {
    public EventListener caller;
    public EventData    userData;
}

public class EventData {
	public string      stringData;
}
