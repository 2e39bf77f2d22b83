namespace NorneFen.UI
{
	/// <summary>
	/// Busy indicator that UIManager keeps open while anything waits; it has no buttons of its own.
	/// </summary>
	public class UIDlgWaiting : UIDialogBase
	{
	}
}
