/*
 * Keeps the local list of mails addressed to this user whose contents are not yet collected, built
 * from NetworkManager's mail cache. On top of that list it runs the mail flows: refreshing the
 * list or only its count, sending, and collecting contents. Content classes are registered under a
 * type string and created by reflection when a mail of that type arrives. Collecting goes through
 * the server first: ReceiveContent uploads ContentReceived, and only the reply removes the mail
 * locally and applies its content.
 */
namespace NorneFen.Mail {
using System.Collections.Generic;
using NorneFen.Network;

public class MailManager : NorneFen.ManagerBase<MailManager> {

    /// <summary>
    /// Set after a mail is collected. The next Update raises onRefreshMailData and recounts, so
    /// listeners redraw once per frame however many replies arrived.
    /// </summary>
    public bool isDirty = false;

    private int mUnreceivedCount = 0;
    [DataObservable]
    public int unreceivedCount { get { return mUnreceivedCount; } }

    public EventDelegates0 onRefreshMailData = new EventDelegates0();
    public EventDelegates2<ErrorCode, string> onRefreshMailDataError = new EventDelegates2<ErrorCode, string>();

    public EventDelegates1<int> onRefreshMailCount = new EventDelegates1<int>();
    public EventDelegates2<ErrorCode, string> onRefreshMailCountError = new EventDelegates2<ErrorCode, string>();

    public EventDelegates0 onSendMailData = new EventDelegates0();
    public EventDelegates2<ErrorCode, string> onSendMailDataError = new EventDelegates2<ErrorCode, string>();

    /// <summary>
    /// Maps a content type string to its MailContentBase subclass. Registering the same string
    /// twice throws, because Dictionary.Add rejects duplicate keys.
    /// </summary>
    public Dictionary<string, System.Type> mailContentTypes = new Dictionary<string, System.Type>();
    /// <summary>
    /// Holds only mails for this user that still carry uncollected content; its size is what
    /// unreceivedCount reports after a refresh or a collection.
    /// </summary>
    public Dictionary<string, MailData> mailDatas = new Dictionary<string, MailData>();

    protected override void Awake() {
        base.Awake();

        // Only the item content type is registered here; any other type must be registered before
        // mails of that type are refreshed.
        RegisterContentType<MailContentItem>(MailContentItem.CONTENT_TYPE);

        NetworkManager.instance.onLoadedInfo.Add(OnLoadedNetwork);
    }

    protected virtual void OnDestroy() {
        if(NetworkManager.instance) { NetworkManager.instance.onLoadedInfo.Remove(OnLoadedNetwork); }
    }

    protected virtual void Update() {
        if(isDirty) {
            isDirty = false;

            if(onRefreshMailData != null) { onRefreshMailData.Invoke(); }
            // This count is the size of the local list, unlike the server count stored by
            // RefreshMailCount.
            mUnreceivedCount = mailDatas.Count;
            UpdateData("unreceivedCount", unreceivedCount);
        }
    }

    protected MailData NewMailData(string guid, string contentType) {
        System.Type type = null;
        // A type that is unregistered, or not derived from MailContentBase, yields null and the
        // caller skips the mail. The content class needs a public parameterless constructor for
        // Activator.CreateInstance.
        if(!mailContentTypes.TryGetValue(contentType, out type)
            || !type.IsSubclassOf(typeof(MailContentBase))) {
            System.Exception exception = new System.Exception("MailManager.NewMailData() error : content type '" + contentType + "' is not registered !!!");
            UnityEngine.Debug.LogException(exception);
            return null;
        }
        return new MailData() {
            guid = guid,
            content = System.Activator.CreateInstance(type) as MailContentBase
        };
    }
    protected MailData AddMailData(string guid, string contentType) {
        MailData mailData = GetMailData(guid);
        if(mailData != null) {
            UnityEngine.Debug.LogWarning("MailManager.AddMailData() warning : already exist guid '" + guid + "'");
            return null;
        }

        mailData = NewMailData(guid, contentType);
        if(mailData == null) {
            return null;
        }
        mailDatas.Add(guid, mailData);
        return mailData;
    }
    public void RegisterContentType<T>(string contentType) where T : MailContentBase {
        mailContentTypes.Add(contentType, typeof(T));
    }
    public MailData GetMailData(string guid) {
        MailData mailData = null;
        // A null guid throws from TryGetValue, since Dictionary rejects null keys; an unknown guid
        // gives null.
        if(!mailDatas.TryGetValue(guid, out mailData)) {
            return null;
        }
        return mailData;
    }
    public void DeleteMailData(string guid) {
        MailData mailData = GetMailData(guid);
        if(mailData == null) {
            UnityEngine.Debug.LogWarning("MailManager.DeleteMailData() warning : not exist guid '" + guid + "'");
            return;
        }

        mailDatas.Remove(guid);
        NetworkManager.instance.DeleteMailData(guid);
    }

    private void OnLoadedNetwork() {
    }

    /// 메일의 갯수를 읽어옴
    /// bool	return		: 연결에 의해 정상적으로 요청이 되었을 때의 Return
    /// ※ 판단에 MailCountDelegate.isSucess를 사용하지 않는 이유
    /// - 요청 실패시 UIManager.OpenErrorPopup이 아닌 onRefreshMailCountError를 통해 에러를 보여주도록 되어있음
    public bool RefreshMailCount() {

        // Requests are made only once the client has loaded its data. A false return means no
        // callback will fire, which is why UIMailList starts waiting only on true.
        if(NetworkManager.instance.status != ClientStatus.Normal &&
           NetworkManager.instance.status != ClientStatus.LoadedInfo) {
            return false;
        }

        NetworkManager.instance.RequestMailCount(OnRefreshCountSuccess, OnRefreshCountFailure);
        return true;
    }

    private void OnRefreshCountSuccess(NetworkManager.MailCountDelegate dele) {

        // MailCount / UnReceivedCount 유지
        mUnreceivedCount = dele.mailCount;
        // The server's count replaces the local one, so it can differ from the size of mailDatas
        // until the next full refresh.
        UpdateData("unreceivedCount", unreceivedCount);

        if(onRefreshMailCount != null) {
            onRefreshMailCount.Invoke(dele.mailCount);
        }
    }

    private void OnRefreshCountFailure(ErrorCode errorCode, string error, NetworkManager.MailCountDelegate dele) {

        UnityEngine.Debug.LogError("MailManager.OnRefreshCountFailure() info : ErrorCode (" + errorCode + ") / Error (" + error + ") !!!");

        if(onRefreshMailCountError != null) {
            onRefreshMailCountError.Invoke(errorCode, error);
        }
    }

    /// 메일의 리스트를 읽어옴
    /// bool	return		: 연결에 의해 정상적으로 요청이 되었을 때의 Return
    /// ※ 판단에 MailDataDelegate.isSucess를 사용하지 않는 이유
    /// - 요청 실패시 UIManager.OpenErrorPopup이 아닌 onRefreshMailDataError를 통해 에러를 보여주도록 되어있음
    public bool RefreshMails() {

        if(NetworkManager.instance.status != ClientStatus.Normal &&
           NetworkManager.instance.status != ClientStatus.LoadedInfo) {
            return false;
        }

        // mail data 를 로딩
        NetworkManager.instance.RequestMailDatas(OnRefreshSuccess, OnRefreshFailure);
        return true;
    }

    private void OnRefreshSuccess(NetworkManager.MailDelegate dele) {

        // The list is rebuilt from scratch out of NetworkManager's mail cache, not out of the
        // callback argument, so mails no longer in that cache drop out.
        mailDatas.Clear();

        foreach(KeyValuePair<string, NetworkManager.MailData> kv in NetworkManager.instance.mailData) {
            if(kv.Value.status == (int)MailStatus.ContentReceived) {
                continue;
            }
            // The cache also holds the mail this user sent, which is the receiver's to collect.
            if(kv.Value.receiverId != NetworkManager.instance.userId) {
                continue;
            }

            // Mail Data를 가져옴
            string guid = kv.Key;
            MailData mailData = GetMailData(guid);

            if(mailData == null) {
                // Because the list was just cleared, each mail is created anew here. One with an
                // unregistered content type comes back null and is skipped.
                mailData = AddMailData(guid, kv.Value.contentType);
            }
            if(mailData == null) {
                continue;
            }

            // 변경될 수 있는 데이터만 재입력
            mailData.status = (MailStatus)kv.Value.status;
            mailData.receiverId = kv.Value.receiverId;
            mailData.senderId = kv.Value.senderId;
            mailData.rawString = kv.Value.value;
            // Setting contentValue lets the content class parse the stored string; an item mail,
            // for example, resolves its template guid.
            mailData.content.contentValue = kv.Value.value;

            // 수신 확인
            if(mailData.status == MailStatus.Sended ||
               mailData.status == MailStatus.None)
            {
                // A newly delivered mail, Sended or None, is marked Received both here and on the
                // server, which is the status ReceiveContent requires.
                mailData.status = MailStatus.Received;
                NetworkManager.instance.UploadMailData(guid, (int)MailStatus.Received);
            }
        }

        // Example: a cache holding one collected mail, one mail sent to someone else and one new
        // mail for this user leaves one entry, now Received, so unreceivedCount becomes 1.
        mUnreceivedCount = mailDatas.Count;
        UpdateData("unreceivedCount", unreceivedCount);

        if(onRefreshMailData != null) {
            onRefreshMailData.Invoke();
        }
    }

    private void OnRefreshFailure(ErrorCode errorCode, string error, NetworkManager.MailDelegate dele) {

        UnityEngine.Debug.LogError("MailManager.OnRefreshFailure() info : ErrorCode (" + errorCode + ") / Error (" + error + ") !!!");

        if(onRefreshMailDataError != null) {
            onRefreshMailDataError.Invoke(errorCode, error);
        }
    }

    public void SendMail(string receiverId, MailContentBase content) {

        string guid = System.Guid.NewGuid().ToString();

        NetworkManager.instance.SendMailData(
            guid, receiverId, content,
            OnSendMailSuccess,
            OnSendMailFailure);
    }

    private void OnSendMailSuccess(NetworkManager.MailData mailData) {

        if(onSendMailData != null) {
            onSendMailData.Invoke();
        }
    }

    private void OnSendMailFailure(ErrorCode error, string description, NetworkManager.MailData mailData) {

        if(onSendMailDataError != null) {
            onSendMailDataError.Invoke(error, description);
        }
    }

    /// 우편물 수령
    public void ReceiveContentAll() {
        // Each call only sends a request; contents arrive one by one as the replies come back
        // through OnResponseMailData.
        foreach(KeyValuePair<string, MailData> kv in mailDatas) {
            ReceiveContent(kv.Key);
        }
    }

    /// 우편물 수령
    public void ReceiveContent(string guid) {

        MailData mailData = GetMailData(guid);
        if(mailData == null) {
            UnityEngine.Debug.LogError("MailManager.ReceiveContent() error : not exist guid '" + guid + "' !!!");
            return;
        }
        // Only Received mails can be collected; a mail still at Sended or None must go through a
        // refresh first.
        if(mailData.status != MailStatus.Received) {
            UnityEngine.Debug.LogError("MailManager.ReceiveContent() error : status is '" + mailData.status + "' !!!");
            return;
        }
        // Receivable이면 Content 수령
        if(mailData.content.receivable) {
            // Contents that are not receivable are left as they are, with no request made and no
            // error logged.
            NetworkManager.instance.UploadMailData(guid, (int)MailStatus.ContentReceived, OnResponseMailData);
        }
    }

    private void OnResponseMailData(NetworkManager.MailData mailData) {

        // Mail Data를 가져옴
        string guid = mailData.key;
        MailData clientMailData = GetMailData(guid);
        if(clientMailData == null) {
            // A reply for a mail that is no longer in the list counts as an error only when it
            // isn't ContentReceived; otherwise it is ignored quietly.
            if(mailData.status != (int)MailStatus.ContentReceived) {
                UnityEngine.Debug.LogError("MailManager.OnResponseReceivedContent() error : not exist guid '" + guid + "' !!!");
            }
            return;
        }
        if((MailStatus)mailData.status == MailStatus.ContentReceived) {

            clientMailData.status = MailStatus.ContentReceived;
            // The mail leaves the list before its content is applied, and isDirty makes the next
            // Update redraw and recount.
            mailDatas.Remove(guid);
            isDirty = true;

            if(!clientMailData.content.ReceiveContent()) {
                UnityEngine.Debug.LogError("MailManager.OnResponseReceivedContent() error : mail '" + clientMailData + "' is not received !!!");
                // The mail is kept and set back to Received, here and on the server, so it can be
                // collected again.
                clientMailData.status = MailStatus.Received;
                mailDatas.Add(guid, clientMailData);
                NetworkManager.instance.UploadMailData(guid, (int)MailStatus.Received);
            }
        }
  }
}

}
