namespace NorneFen
{
	/// <summary>
	/// The data of one slot of a UIFileList. The item finds its folder or file through the slot
	/// index, folders first, then files.
	/// </summary>
	public class UIFileItemData : UIGridItemData
	{
	}
}
