/*
 * Runs the intro screen as a chain of statuses, starting at Booting, with one coroutine per stage.
 * The stages are a boot animation, a scrolling device-check readout, a fixed reset pause, a wait
 * for login to finish and a final step that navigates forward. A login status listener links the
 * screen to the login manager. It throws a camera-move event when SNS login begins and sets
 * mPassCoin when login reaches Done, which releases the coin-waiting coroutine.
 */
using UnityEngine;
using System.Collections;
using NorneFen.Logic;

namespace PopStarArcade {
public class IntroLogic : LogicStatusBase<IntroLogicStatus> {
	public NorneFen.LoginStarter loginStarter;
	public UISpriteAnimation bootingAnimation;
	public UILabel labelCheck;

	public float bootingDelay = 1.0f;
	public float checkingDelay = 0.5f;
	public float resettingDelay = 1.0f;
	
	bool mPassCoin;

	protected override void Start() {
		base.Start();
		bootingAnimation.enabled = false;
		// Subscribed here and removed in OnDestroy. The removal checks that the login manager
		// still exists, because it may already be gone at teardown.
		NorneFen.ManagerLogic<NorneFen.LoginManager, NorneFen.LoginStatus>.instance.onChangeStatus.Add(OnLoginStatus);
		EnterLogic();
		EnterStatus(IntroLogicStatus.Booting);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (NorneFen.ManagerLogic<NorneFen.LoginManager, NorneFen.LoginStatus>.instance) {
			NorneFen.ManagerLogic<NorneFen.LoginManager, NorneFen.LoginStatus>.instance.onChangeStatus.Remove(OnLoginStatus);
		}
	}

	void OnLoginStatus(NorneFen.LoginStatus prevStatus, NorneFen.LoginStatus nextStatus) {
		switch (nextStatus) {
		case NorneFen.LoginStatus.LogginInSNS:
			NorneFen.ManagerBase<NorneFen.EventManagerBase<EventType>>.instance.ThrowEvent(EventType.Intro_CameraMove, null);
			break;
		case NorneFen.LoginStatus.Done:
			mPassCoin = true;
			break;
		}
	}
	
	#region Booting
	/// <summary>
	/// Never finishes on its own; it simply yields every frame.
	/// </summary>
	IEnumerator ProcessWaitingPower() {
		while (true) yield return null;
	}
	
	IEnumerator ProcessBooting() {
		yield return new WaitForSeconds(bootingDelay);
		var sprite = bootingAnimation.GetComponent<UISprite>();
		// The sprite's size is captured before the animation starts and re-applied after every
		// frame, so changing frames cannot change its width or height.
		var spriteWidth = sprite.width;
		var spriteHeight = sprite.height;
		bootingAnimation.enabled = true;
		while (bootingAnimation.isPlaying) {
			yield return null;
			sprite.width = spriteWidth; sprite.height = spriteHeight;
		}
		bootingAnimation.gameObject.SetActive(false);
	}
	#endregion
	
	#region Checking
	IEnumerator ProcessChecking() {
		labelCheck.text = SystemInfo.deviceModel.ToString() + "\n";
		yield return new WaitForSeconds(checkingDelay);
		var prevContent = labelCheck.text;
		// Rate chosen so the counter reaches the full memory size in checkingDelay seconds. For
		// example, 2048 / 0.5 gives 4096 per second, so it fills in about half a second.
		var speed = SystemInfo.systemMemorySize / checkingDelay;
		float ram = 0;
		while (true) {
			ram += speed * Time.deltaTime;
			// Stops once the counter passes the total, so the final line below shows the exact
			// size rather than the overshot value.
			if (ram > SystemInfo.systemMemorySize) {
				break;

			}
			labelCheck.text = prevContent + "\nRAM " + ram.ToString("N0") + "K";
			yield return null;
		}
		labelCheck.text = prevContent + "\nRAM " + SystemInfo.systemMemorySize.ToString("N0") + "K OK\n";
		yield return new WaitForSeconds(checkingDelay);
		// Adds one line per logical processor, each after its own pause.
		for (int i = 1; i <= SystemInfo.processorCount; i++) {
			labelCheck.text += "\nCPU" + i + " OK";
			yield return new WaitForSeconds(checkingDelay);
		}
		labelCheck.text += "\n";
		labelCheck.text += "\nAPK OK";
		yield return new WaitForSeconds(checkingDelay * 2);
	}
	#endregion
	
	#region Resetting
	IEnumerator ProcessResetting() {
		yield return new WaitForSeconds(resettingDelay);
	}
	#endregion

	#region WaitingCcoin
	IEnumerator ProcessWaitingCoin() {
		while (!mPassCoin) yield return null;
	}
	#endregion
	
	#region Done
	IEnumerator ProcessDone() {
		// Navigation is optional; after moving forward, the coroutine keeps yielding forever.
		if (NorneFen.ManagerBase<NorneFen.Navigation>.instance) {
			NorneFen.ManagerBase<NorneFen.Navigation>.instance.GoForward();
		}
		while (true) yield return null;
	}
	#endregion
}
}
