/*
 * Runs login as a status machine that brings up the SNS layer first and then connects to the game
 * server, turning the progress reported by SNSManager and NetworkManager into LoginStatus values.
 * Login copies the chosen sns and client types onto those managers and subscribes to their status
 * changes; ClearLogin logs out of both and unsubscribes, so the two go in pairs. GetNextStatus
 * decides which steps advance on their own, and with a pass flag off the machine waits at
 * InitializedSNS or LoggedInSNS. Success ends in Done, and any failure records the error text and
 * ends in Failed.
 */
namespace NorneFen {
using System.Collections.Generic;
using NorneFen.Network;
using NorneFen.SNS;
using NorneFen.UI;

public class LoginManager : ManagerLogic< LoginManager, LoginStatus > {

    [SNS]
    public string snsType = "Dummy";
    [Client]
    public string clientType = "Dummy";

    /// <summary>
    /// Localization key for the failure dialog. When it is empty, a failed login shows no dialog.
    /// The localized string receives the recorded error as its {0} argument.
    /// </summary>
    public string loginErrorKey;

    /// <summary>
    /// When set, a waiting indicator under the key LoginProcess runs from the SNS login step until
    /// Done or Failed.
    /// </summary>
    public bool waitingOnLogin = true;
    public bool goForwardAfterLogin = true;
    /// <summary>
    /// passToLogin and passToConnect let GetNextStatus move past InitializedSNS and LoggedInSNS
    /// without outside input.
    /// </summary>
    public bool passToLogin = false;
    public bool passToConnect = false;

	private bool mStandAlone = true;
    private string error = string.Empty;

    [DataObservable]
    public bool standAlone {
        get { return mStandAlone; }
        // The setter also pushes the new value to DataManager, so observers of standAlone see the
        // change.
        set {
            mStandAlone = value;
            UpdateData("standAlone", value);
        }
    }

    protected override void Awake() {
        base.Awake();
    }

	protected override void Start() {
        base.Start();
        // Skipped outside play mode so the editor doesn't start a login; OnDestroy does the same
        // before clearing.
        if(!UnityEngine.Application.isPlaying) { return; }
        Login();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if(!UnityEngine.Application.isPlaying) { return; }
        ClearLogin();
    }

    public void Play() {
        // Starts the server connection by hand, which is needed when passToConnect is off. The
        // call is ignored while a connection is already in progress.
        if(status != LoginStatus.ConnectingServer) {
            EnterStatus(LoginStatus.ConnectingServer);
        }
    }

    public void Login() {
    	SNSManager.instance.snsType = this.snsType;
        NetworkManager.instance.clientType = this.clientType;

        // Each call adds the handlers again and only ClearLogin removes them, so a repeated login
        // should clear first, as LoginStarter does.
        SNSManager.instance.api.onChangeStatus.Add(OnChangeSNS);
        NetworkManager.instance.api.onChangeStatus.Add(OnChangeClient);

        // A machine that is already running restarts from None, whose next status is
        // InitializingSNS. Otherwise EnterLogic starts it and OnEnterLogic picks the first status.
        if(isActive) { EnterStatus(LoginStatus.None); }
        else { EnterLogic(); }
    }

    public void ClearLogin() {
        // The instance and api checks let this run during teardown, when either manager may
        // already be gone.
        if(SNSManager.instance  && SNSManager.instance.api ) {
            SNSManager.instance.Logout();
            SNSManager.instance.api.onChangeStatus.Remove(OnChangeSNS);
        }
        if(NetworkManager.instance && NetworkManager.instance.api) {
            NetworkManager.instance.Logout();
            NetworkManager.instance.api.onChangeStatus.Remove(OnChangeClient);
        }
    }

    private void OnChangeSNS(NorneFen.SNS.Status prevStatus, NorneFen.SNS.Status nextStatus) {
        // Only these four SNS statuses move the login; all others are ignored.
        switch(nextStatus) {
        case NorneFen.SNS.Status.Initialized:		EnterStatus(LoginStatus.InitializedSNS);		break;
        case NorneFen.SNS.Status.LoadingInfo:		EnterStatus(LoginStatus.DownloadingSNS);		break;
        case NorneFen.SNS.Status.LoadedInfo:		EnterStatus(LoginStatus.LoggedInSNS);			break;
        case NorneFen.SNS.Status.LoginFailed:		EnterStatus(LoginStatus.SNSFailed);				break;
        }
    }
    /// <summary>
    /// Maps game server client progress onto login statuses; Normal, which follows once LoadedInfo
    /// has handed the server data on, is what completes the whole login.
    /// </summary>
    private void OnChangeClient(ClientStatus prevStatus, ClientStatus nextStatus) {
        switch(nextStatus) {
        case ClientStatus.LoginFailed:			EnterStatus(LoginStatus.ConnectingServerFailed);		break;
        case ClientStatus.LoadingInfo:			EnterStatus(LoginStatus.DownloadingServer);				break;
        case ClientStatus.Normal:				EnterStatus(LoginStatus.Done);							break;
        case ClientStatus.LoadInfoFailed:		EnterStatus(LoginStatus.DownloadingServerFailed);		break;
        }
    }

    /// <summary>
    /// Example: with passToLogin true and passToConnect false, InitializedSNS gives LogginInSNS,
    /// but LoggedInSNS returns itself, so the machine waits there until Play. Any status not listed
    /// also returns itself.
    /// </summary>
    public override LoginStatus GetNextStatus(LoginStatus status) {
        switch(status){
        case LoginStatus.None:						return LoginStatus.InitializingSNS;
        case LoginStatus.InitializedSNS:			return passToLogin?LoginStatus.LogginInSNS:status;
        case LoginStatus.LoggedInSNS:			    return passToConnect?LoginStatus.ConnectingServer:status;
        }
        return status;
    }

    public override void OnEnterLogic() {
        // With no SNS type there is nothing to log into, so login completes at once without
        // touching SNSManager or the server.
        if(string.IsNullOrEmpty(snsType)) {
            EnterStatus(LoginStatus.Done);
        }
        else {
            EnterStatus(LoginStatus.InitializingSNS);
        }
    }

    /// <summary>
    /// These OnEnter handlers are named after LoginStatus values and each one carries the work of
    /// its step.
    /// </summary>
    protected virtual void OnEnterInitializingSNS() {
        SNSManager.instance.Initialize();
    }

    protected virtual void OnEnterLogginInSNS() {
        if(waitingOnLogin) {
            UIManager.instance.StartWaiting("LoginProcess");
        }
        SNSManager.instance.Login();
    }

    protected virtual void OnEnterDownloadingSNS() {
    }

    protected virtual void OnEnterConnectingServer() {
    	// The friend id string is passed by ref to NetworkManager.Initialize, together with the
    	// SNS identity and the app name from AppManager.
    	string friendIds = SNSManager.instance.GetFriendIds(true);
    	NetworkManager.instance.Initialize(SNSManager.instance.userId, SNSManager.instance.userName, AppManager.instance.appName, ref friendIds);
    }
    
    /// <summary>
    /// Each failure handler copies the failing manager's error text before moving to Failed, where
    /// that text fills the dialog.
    /// </summary>
    protected virtual void OnEnterSNSFailed() {
        error = SNSManager.instance.error;
        EnterStatus(LoginStatus.Failed);
    }

    protected virtual void OnEnterConnectingServerFailed() {
        error = NetworkManager.instance.error;
        EnterStatus(LoginStatus.Failed);
    }

    protected virtual void OnEnterDownloadingServerFailed() {
        error = NetworkManager.instance.error;
        EnterStatus(LoginStatus.Failed);
    }
    
    protected virtual void OnEnterDone() {
        if(waitingOnLogin) {
            UIManager.instance.EndWaiting("LoginProcess");
        }
        // Navigation is optional; when there is no instance, the login simply stops at Done.
        if(goForwardAfterLogin && Navigation.instance) {
            Navigation.instance.GoForward();
        }
    }

    protected virtual void OnEnterFailed() {
        if(waitingOnLogin) {
            UIManager.instance.EndWaiting("LoginProcess");
        }
        if(!string.IsNullOrEmpty(loginErrorKey)) {
            UIDlgCommon dlg = UIManager.instance.OpenErrorDialog();
            dlg.text = string.Format(LocalizationManager.instance.Get(loginErrorKey), error);
        }
    }
}

}
