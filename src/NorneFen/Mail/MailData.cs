/*
 * Client-side record of one mail, keyed by guid in MailManager, holding its status, sender,
 * receiver, the raw content string and the parsed content object. Fields marked DataObservable are
 * the ones exposed to DataManager observers, and the data-container members forward to DataManager
 * only when it exists.
 */
namespace NorneFen.Mail {
public class MailData : NorneFen.IDataContainer {

    private NorneFen.DataManager.DataClass mDataClass = null;
    public DataManager.DataClass dataClass {
        get {
            // Cached after the first successful lookup; it stays null while DataManager is absent.
            if ( mDataClass == null && DataManager.instance) { mDataClass = DataManager.instance.GetDataClass(this); }
            return mDataClass;
        }
    }
    public string[] dataNames { get { return dataClass.dataNames; } }
    public void UpdateData() { if (DataManager.instance) { DataManager.instance.UpdateData(this); } }
    public void UpdateData(string dataName) { if (DataManager.instance) { DataManager.instance.UpdateData(this, dataName); } }
    public void UpdateData(string dataName, object dataValue) { if (DataManager.instance) { DataManager.instance.UpdateData(this, dataName, dataValue); } }
    public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration) { if (DataManager.instance) { DataManager.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration); } }
    public void RegisterObserver(string dataName, IDataObserver dataObserver) { if (DataManager.instance) { DataManager.instance.RegisterObserver(this, dataName, dataObserver); } }
    public void UnregisterObserver(string dataName, IDataObserver dataObserver) { if (DataManager.instance) { DataManager.instance.UnregisterObserver(this, dataName, dataObserver); } }

    /// <summary>
    /// Unique key shared with the server copy of the mail.
    /// </summary>
    public string guid;
    [DataObservable]
    public MailStatus status;
    [DataObservable]
    public string senderId;
    [DataObservable]
    public string receiverId;
    /// <summary>
    /// Raw value from the server, kept alongside content, which is built from the same string.
    /// </summary>
    public string rawString = null;
    [DataObservable]
    public MailContentBase content = null;

    public MailData() {
    }
}

}
