/// <summary>
/// Event object handed to a DataEventHandlerFunction; it carries nothing yet.
/// </summary>
public class CEvent
{
}
