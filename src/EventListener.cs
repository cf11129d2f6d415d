/// <summary>
/// The one who raised an event (EventInfo.caller).
/// </summary>
public class EventListener
{
}
