/*
 * Applies the screen sleep setting when the manager wakes; neverSleep overrides sleepTimeout.
 * appName is sent to the server at login.
 */
namespace NorneFen {
using UnityEngine;

public class AppManager : NorneFen.ManagerBase<AppManager> {

    public string appName = "<Enter Your Simple App Name>";

    public int sleepTimeout = 0;
    public bool neverSleep = false;

    protected override void Awake() {
        base.Awake();
        if(neverSleep) {
            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
        } else {
            UnityEngine.Screen.sleepTimeout = sleepTimeout;
        }
    }
}

}
