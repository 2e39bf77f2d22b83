/*
 * Mail content that carries one item. It is stored in the mail as the item template's guid and
 * granted through ItemManager when collected.
 */
namespace NorneFen.Mail {
using UnityEngine;
using NorneFen.Network;

public class MailContentItem : MailContentBase {
    public const string CONTENT_TYPE = "Item";

    protected string mItemGuid = null;
    protected ItemTemplate mItemTemplate = null;
    public ItemTemplate itemTemplate {
        get { return mItemTemplate; }
        set {
            mItemTemplate = value;
            // Setting a template keeps the guid in step with it; a null template leaves an empty
            // guid.
            mItemGuid = ( mItemTemplate ? mItemTemplate.guid : string.Empty );
        }
    }

    public override string contentType { get { return CONTENT_TYPE; } }
    public override string contentValue {
        get {
            return ( itemTemplate ? itemTemplate.guid : string.Empty );
        }
        set {
            mItemGuid = value;
            // Assigning the string resolves it to a template, so contentValue reads back that
            // template's guid, or empty when the lookup found none.
            itemTemplate = ItemManager.instance.GetTemplateByGuid(mItemGuid);
        }
    }
    public override bool receivable { get { return true; } }

    public MailContentItem() {
    }

    public MailContentItem(ItemTemplate template) {
        itemTemplate = template;
    }

    public override bool ReceiveContent() {
        if (!itemTemplate) {
            Debug.LogError("MailContentItem.ReceiveContent() error : can't find item '" + mItemGuid + "' !!!");
            return false;
        }
        return ItemManager.instance.AddItem(itemTemplate, 1);
    }
}

}
