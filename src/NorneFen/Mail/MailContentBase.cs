/*
 * Base for a mail's attachment. Each subclass names its content type, converts its payload to and
 * from the string stored with the mail, says whether it can be collected and applies it in
 * ReceiveContent. The data-container members forward to DataManager and do nothing while no
 * DataManager exists.
 */
namespace NorneFen.Mail {
public abstract class MailContentBase : NorneFen.IDataContainer {
    public abstract string contentType { get; }
    public abstract string contentValue { get; set; }
    public abstract bool receivable { get; }

    private NorneFen.DataManager.DataClass mDataClass = null;
    public DataManager.DataClass dataClass {
        get {
            // The data class is looked up once and cached. While DataManager is absent it stays
            // null, and the lookup is tried again on the next read.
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

    public abstract bool ReceiveContent();

    protected MailContentBase() {
    }
}

}
