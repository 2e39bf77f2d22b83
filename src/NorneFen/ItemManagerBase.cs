using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorneFen
{
	/// <summary>
	/// Item manager whose templates are the ItemTemplate components among its children. Each
	/// value of T names a template class (SetTemplateList); the templates of that class make
	/// the value's list.
	/// </summary>
	public abstract class ItemManagerBase<T> : ItemManager where T : struct, IComparable, IFormattable, IConvertible
	{
		private Dictionary<T, Type> mTemplateTypes = new Dictionary<T, Type>();
		private ItemTemplate[] mTemplates;

		/// <summary>
		/// Only records the class; it may be called from a constructor.
		/// </summary>
		protected void SetTemplateList(T type, Type templateType)
		{
			mTemplateTypes[type] = templateType;
		}

		public ItemTemplate[] GetAllItemTemplates()
		{
			if (mTemplates == null)
				mTemplates = GetComponentsInChildren<ItemTemplate>(true);
			return mTemplates;
		}

		/// <summary>
		/// The templates of the class recorded for the type; empty when none is recorded.
		/// </summary>
		public ItemTemplate[] GetItemTemplates(T type)
		{
			Type templateType;
			if (!mTemplateTypes.TryGetValue(type, out templateType))
				return new ItemTemplate[0];
			return Array.FindAll(GetAllItemTemplates(), t => templateType.IsInstanceOfType(t));
		}

		/// <summary>
		/// One of the type's templates picked with UnityEngine.Random; null when it has none.
		/// </summary>
		public ItemTemplate GetRandomItemTemplate(T type)
		{
			ItemTemplate[] templates = GetItemTemplates(type);
			if (templates.Length == 0)
				return null;
			return templates[UnityEngine.Random.Range(0, templates.Length)];
		}

		public override ItemTemplate GetTemplateByGuid(string guid)
		{
			return Array.Find(GetAllItemTemplates(), t => t.guid == guid);
		}
	}
}
