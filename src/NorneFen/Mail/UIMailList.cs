/*
 * Grid view of MailManager's mail list. It subscribes to the refresh events, starts a refresh on
 * Start and rebuilds its rows whenever onRefreshMailData fires, including the redraw MailManager
 * raises after a mail is collected.
 */
namespace NorneFen.Mail {
using UnityEngine;
using System.Collections.Generic;
using NorneFen.Network;
using NorneFen.SNS;
using NorneFen.UI;
public class UIMailList : UIGrid {

    public string refreshErrorKey;
    public List<MailData> mailData = new List<MailData>();

    protected override void Start() {
        base.Start();

        MailManager.instance.onRefreshMailData.Add(OnRefreshMailData);
        MailManager.instance.onRefreshMailDataError.Add(OnRefreshMailDataError);

        // The waiting indicator starts only when a request was actually sent, since otherwise no
        // callback would end it.
        if(MailManager.instance.RefreshMails()) {
            UIManager.instance.StartWaiting("RefreshMail");
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if(MailManager.instance) {
            MailManager.instance.onRefreshMailData.Remove(OnRefreshMailData);
            MailManager.instance.onRefreshMailDataError.Remove(OnRefreshMailDataError);
        }
    }

    private void OnRefreshMailData() {

        UIManager.instance.EndWaiting("RefreshMail");

        ClearList();

        mailData.Clear();
        // Mails are copied into a list so each grid item can find its mail by index, laid out as
        // one column with one row per mail.
        foreach(KeyValuePair<string, MailData> kv in MailManager.instance.mailDatas) {
            mailData.Add(kv.Value);
        }

        columns = 1;
        rows = mailData.Count;
		
        InitList();
    }

    private void OnRefreshMailDataError(ErrorCode errorCode, string error) {

        UIManager.instance.EndWaiting("RefreshMail");

        if(!string.IsNullOrEmpty(refreshErrorKey)) {
            UIDlgCommon dlg = UIManager.instance.OpenErrorDialog();
            // The localized text receives the error as its {0} argument.
            dlg.text = string.Format(LocalizationManager.instance.Get(refreshErrorKey), error);
        }
    }

    public void ReceiveContentAll() {
        MailManager.instance.ReceiveContentAll();
    }
}
}
