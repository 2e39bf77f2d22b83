namespace NorneFen
{
	/// <summary>
	/// The item manager as the framework sees it: it knows the item templates by guid and adds
	/// items. The game's manager derives from it through ItemManagerBase.
	/// </summary>
	public abstract class ItemManager : ManagerBase<ItemManager>
	{
		public abstract ItemTemplate GetTemplateByGuid(string guid);

		public abstract bool AddItem(ItemTemplate template, int count);
	}
}
