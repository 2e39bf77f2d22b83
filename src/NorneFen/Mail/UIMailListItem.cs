/*
 * Grid row bound to one mail by its index in the parent UIMailList. It looks up the sender among
 * SNS friends and forwards collection to MailManager.
 */
namespace NorneFen.Mail {
using UnityEngine;
using NorneFen.SNS;
public class UIMailListItem : UIGridItem {

    protected UIMailList mList;

    [DataObservable]
    public MailData mailData;

    public SNSUser snsUser;

    protected override void InitItem() {
        base.InitItem();

        mList = mGrid as UIMailList;
        mailData = mList.mailData[itemData.index];
        snsUser = SNSManager.instance.GetFriend(mailData.senderId);
        // The sender's data is refreshed only when a friend was found.
        if(snsUser != null) { snsUser.UpdateData(); }
    }

    protected override void UpdateItem() {
        base.UpdateItem();
    }

    public void ReceiveContent() {
        MailManager.instance.ReceiveContent(mailData.guid);
    }
}
}
