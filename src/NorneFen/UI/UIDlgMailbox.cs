/*
 * Mailbox dialog that only holds a reference to its mail list.
 */
namespace NorneFen.UI {
using UnityEngine;
using NorneFen.Mail;
using NorneFen.SNS;
public class UIDlgMailbox : UIDialogBase {

    public UIMailList mailList;
}

}
