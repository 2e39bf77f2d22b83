namespace NorneFen.UI
{
	/// <summary>
	/// Common dialog about one item. Setting the item template or instance redraws the dialog
	/// through RefreshItem.
	/// </summary>
	public class UIDlgItem : UIDlgCommon
	{
		private ItemTemplate mItemTemplate;
		private ItemInstance mItemInstance;

		[DataObservable]
		public ItemTemplate itemTemplate {
			get { return mItemTemplate; }
			set {
				mItemTemplate = value;
				RefreshItem();
			}
		}

		/// <summary>
		/// Setting an instance also sets its template.
		/// </summary>
		[DataObservable]
		public ItemInstance itemInstance {
			get { return mItemInstance; }
			set {
				mItemInstance = value;
				mItemTemplate = value == null ? null : value.template;
				RefreshItem();
			}
		}

		/// <summary>
		/// Publishes the dialog's observable data, so widgets bound to the item show it.
		/// </summary>
		protected virtual void RefreshItem()
		{
			UpdateData();
		}
	}
}
