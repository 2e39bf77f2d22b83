/*
 * Storage item view that adds a label for showing item counts.
 */
using UnityEngine;

using NorneFen;
using NorneFen.UI;

public class UIInventoryItem : UIStorageItem
{
    public UILabel labelCount;
}
