/// <summary>
/// Lists three button events: a click and the separate press and release phases.
/// </summary>
public enum CustomEvent
{
    ButtonClick,
    ButtonDown,
    ButtonUp
}
