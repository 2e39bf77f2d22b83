/*
 * An offline backend that is always logged in and skips the initializing and info-loading steps.
 * It gives a single local player, "Player", whose id persists across runs in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.SNS
{
    [ExecuteInEditMode]
    public class SNSDummy : SNSApi
    {
        public override string snsType {
            get {
                return "Dummy";
            }
        }

        public Dictionary<string, object> dummyUser = new Dictionary<string, object>();
        public string dummyUserKey = "DummyUserKey";

        public override bool IsLoggedIn() {
            return true;
        }

        protected override void OnEnterInitializing() {
            EnterStatus(Status.Initialized);
        }

        protected override void OnEnterLoggingIn() {
            string dummyUserId = string.Empty;
            string dummyUserName = "Player";

            if(PlayerPrefs.HasKey(dummyUserKey)) {
                dummyUserId = PlayerPrefs.GetString(dummyUserKey);
            }
            else {
                // On first use a fresh GUID is stored, so later logins reuse the same id.
                dummyUserId = Guid.NewGuid().ToString();

                PlayerPrefs.SetString(dummyUserKey, dummyUserId);
            }

            // The keys are set rather than added, so a second login on the same instance works.
            dummyUser[idKey] = dummyUserId;
            dummyUser[nameKey] = dummyUserName;
            dummyUser[pictureUrlKey] = string.Empty;

            // Assigning through SNSApi.userInfo updates SNSManager's cached id, name and picture,
            // so they are ready when LoadedInfo is entered.
            userInfo = dummyUser;

            EnterStatus(Status.LoadedInfo);
        }

        protected override void OnEnterLogOut() {
        }

        public override void InvokeUserInfo() {
        }

        public override void InvokeFriendList() {
        }

        public override void SendInvitation(string friendId) {
            // Invitations report success at once, with no error text.
            ManagerBase<SNSManager>.instance.OnResultInvitation(friendId, true, string.Empty);
        }
    }
}
