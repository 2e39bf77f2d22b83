/*
 * Adds enum-keyed access to the dialog prefab list: each DialogEnum value, converted to int, is an
 * index into dialogPrefabs. RebuildDialogPrefabs reorders that list to one entry per enum value so
 * the indexes line up. GetDialog and the OpenDialog overloads resolve a value to a prefab and open
 * it through Generic.OpenDialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Util;

namespace NorneFen.UI
{
    public class UIManagerBase<DialogEnum> : UIManager where DialogEnum : struct, IConvertible, IComparable, IFormattable
    {
        /// <summary>
        /// Casts the base singleton, so this is null when the registered manager is not this closed
        /// generic type.
        /// </summary>
        public new static UIManagerBase<DialogEnum> instance
        {
            get { return ManagerBase<UIManager>.instance as UIManagerBase<DialogEnum>; }
        }

        protected virtual void LateUpdate()
        {
        }

        public UIDialogBase GetDialog( DialogEnum dialogType )
        {
            int index = Convert.ToInt32( dialogType );
            // With a list of 3 entries, a value of 3 or -1 logs a warning and returns null instead
            // of throwing.
            if( index < 0 || index >= dialogPrefabs.Count )
            {
                Debug.LogWarning( "UIManager.GetDialog() warning : invalid index '" + dialogType.ToString() + "' (" + index.ToString() + ") !!!" );
                return null;
            }
            return dialogPrefabs[ index ].dialog;
        }

        public T OpenDialog<T>( DialogEnum dialogType ) where T : UIDialogBase
        {
            // Returns null when the opened dialog is not a T.
            return OpenDialog( dialogType ) as T;
        }
        public UIDialogBase OpenDialog( DialogEnum dialogType )
        {
            UIDialogBase dialogPrefab = GetDialog( dialogType );
            if( !dialogPrefab )
            {
                Debug.LogWarning( "UIManager.OpenDialog() warning : dialog '" + dialogType.ToString() + "' not exists !!!" );
                return null;
            }
            return NorneFen.Util.Generic.OpenDialog<UIDialogBase>( dialogPrefab );
        }

        public UIDialogBase OpenDialog( UIDialogBase dialogPrefab )
        {
            return NorneFen.Util.Generic.OpenDialog<UIDialogBase>( dialogPrefab );
        }

        /// <summary>
        /// Builds one entry per enum value in Enum.GetValues order, ascending by value, copying the
        /// dialog from an old entry with the same name. Names with no old entry get a null dialog,
        /// and old entries that match no value are dropped. For example, enum {Main, Shop} with old
        /// list [Shop/x] becomes [Main/null, Shop/x].
        /// </summary>
        public override void RebuildDialogPrefabs()
        {
            List<UIDialogData> dprefabs = new List<UIDialogData>();
            int index = 0;
            foreach( DialogEnum e in Enum.GetValues( typeof( DialogEnum ) ) )
            {
                string dialogType = e.ToString();
                dprefabs.Add( UIDialogData.New( dialogType, null ) );

                foreach( UIDialogData dd in dialogPrefabs )
                {
                    if( dialogType == dd.dialogType )
                    {
                        dprefabs[ index ].dialog = dd.dialog;
                        break;
                    }
                }
                index++;
            }
            dialogPrefabs = dprefabs;
        }
    }
}
