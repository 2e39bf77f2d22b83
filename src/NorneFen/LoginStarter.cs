/*
 * Scene controls for login. Buttons call Login for a networked login or StandAlone for one using
 * the Dummy types, and a label shows the localized name of each login status. Both paths go
 * through _Login, which resets LoginManager, copies this component's types onto it and turns on
 * both pass flags, so the whole chain runs without pausing.
 */
namespace NorneFen {
using UnityEngine;
using NorneFen.SNS;
using NorneFen.Network;

public class LoginStarter : MonoBehaviour {

    public UILabel labelStatus;

    [SNS]
    public string snsType = "Dummy";
    [Client]
    public string clientType = "Dummy";

	public string editorSelfId = "TestSelf";
	public string editorAppFriendIds = "Test1,Test2,Test3,Test4,Test5,Test6,Test7,Test8,Test9,Test10";

	[SNS]
	public string editorSnsType = "Test";
	[Client]
	public string editorClientType = "Test";

    void Start() {
        LoginManager.instance.onChangeStatus.Add(OnChangeLoginStatus);
    }

    void OnDestroy() {
        if(LoginManager.instance) {
            LoginManager.instance.onChangeStatus.Remove(OnChangeLoginStatus);
        }
    }

    void OnChangeLoginStatus(LoginStatus prevStatus, LoginStatus nextStatus) {
        if(labelStatus) {
            // The name of the status enum value doubles as the localization key.
            labelStatus.text = LocalizationManager.instance.Get(nextStatus.ToString());
        }
    }

    private void _Login() {
        // Clearing first drops the sessions and handlers from any earlier login before Login
        // subscribes again.
        LoginManager.instance.ClearLogin();
        LoginManager.instance.snsType = this.snsType;
        LoginManager.instance.clientType = this.clientType;
        LoginManager.instance.passToLogin = true;
        LoginManager.instance.passToConnect = true;

        LoginManager.instance.Login();
    }

    public void Login() {
        LoginManager.instance.standAlone = false;
        _Login();
    }

    public void StandAlone() {
        // Logs out of the SNS before every type field is switched to Dummy.
        SNSManager.instance.Logout();
        snsType = "Dummy";
        clientType = "Dummy";
        editorSnsType = "Dummy";
        editorClientType = "Dummy";
        LoginManager.instance.standAlone = true;
        LoginManager.instance.passToLogin = true;
        LoginManager.instance.passToConnect = true;

        _Login();
    }

    public void Play() {
        LoginManager.instance.Play();
    }
}

}
