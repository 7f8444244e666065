/// <summary>
/// A tap on the screen (ITouchInputEventHandler.OnTap)
/// </summary>
public class TapEventArg : System.EventArgs
{
}
