/*
 * A scripted backend for trying the login flow without a network. Login fails at random about half
 * the time; otherwise it builds a fixed self user and two lists of friends from comma-separated
 * ids, with random pictures and test data values. Initialization moves straight to Initialized,
 * and a successful login moves straight to LoadedInfo. Invitations also succeed or fail at random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.SNS
{
    [ExecuteInEditMode]
    public class SNSTest : SNSApi
    {
        public override string snsType {
            get {
                return "Test";
            }
        }

        [Serializable]
        public class TestData
        {
            /// <summary>
            /// dataName is the key written into each user's data. dataString is used as the value
            /// when it is not empty; otherwise a random float is drawn between dataRange.x and
            /// dataRange.y.
            /// </summary>
            public string dataName;
            public Vector2 dataRange = Vector2.zero;
            public string dataString = string.Empty;
        }

        public string testUserId = "TestSelf";
        public string testUserName = "TestSelf";
        /// <summary>
        /// Each comma-separated entry becomes one friend whose id and name are that entry, giving
        /// ten app friends and ten other friends by default.
        /// </summary>
        public string testAppFriendIds = "Test1,Test2,Test3,Test4,Test5,Test6,Test7,Test8,Test9,Test10";
        public string testFriendIds = "Test101,Test102,Test103,Test104,Test105,Test106,Test107,Test108,Test109,Test110";

        public string[] pictureURLs = new string[] {
            "https://pictures.example/profile/sample1_q.jpg",
            "https://pictures.example/profile/sample2_q.jpg"
        };

        public TestData[] testData = new TestData[0];

        public override bool IsLoggedIn() {
            return true;
        }

        protected override void OnEnterInitializing() {
            Debug.Log("SNSTest : OnEnterInitializing()");

            EnterStatus(Status.Initialized);
        }

        protected override void OnEnterLoggingIn() {
            Debug.Log("SNSTest : InvokeUserInfo()");

            if(UnityEngine.Random.Range(0f, 1f) < 0.5f) {
                // The message is stored before entering LoginFailed, so the base hook can pass it
                // on to SNSManager.OnFailedLogin.
                mError = "TestSNSError";

                EnterStatus(Status.LoginFailed);

                return;
            }

            Dictionary<string, string> dict = new Dictionary<string, string>();

            // Literal "id" and "name" keys are used here; they match the default idKey and
            // nameKey.
            dict.Add("id", testUserId);
            dict.Add("name", testUserName);

            userInfo = dict;

            foreach(TestData data in testData) {
                DataStorageValue testValue = new DataStorageValue();

                testValue.valid = true;

                if(!string.IsNullOrEmpty(data.dataString)) {
                    testValue.parsed = data.dataString;
                }
                else {
                    // With dataRange (10, 20), a value such as 13.5 is stored as number, and its
                    // text "13.5" as parsed.
                    testValue.number = UnityEngine.Random.Range(data.dataRange.x, data.dataRange.y);
                    testValue.parsed = testValue.number.ToString();
                }

                // Values are set directly on SNSManager's self user, which assigning userInfo has
                // already created.
                ManagerBase<SNSManager>.instance.selfFriend[data.dataName] = testValue;
            }

            string[] appFriendIds = testAppFriendIds.Split(',');

            for(int i = 0; i < appFriendIds.Length; i++) {
                Dictionary<string, object> appFriendDict = new Dictionary<string, object>();

                appFriendDict.Add("id", appFriendIds[i]);
                appFriendDict.Add("name", appFriendIds[i]);
                // Random.Range with integer bounds excludes the upper one, so any index drawn is
                // valid as long as pictureURLs is not empty.
                appFriendDict.Add("picture", pictureURLs[UnityEngine.Random.Range(0, pictureURLs.Length)]);

                SNSUser friend = AddFriend(appFriendDict, true);

                foreach(TestData data in testData) {
                    DataStorageValue testValue = new DataStorageValue();

                    testValue.valid = true;

                    if(!string.IsNullOrEmpty(data.dataString)) {
                        testValue.parsed = data.dataString;
                    }
                    else {
                        testValue.number = UnityEngine.Random.Range(data.dataRange.x, data.dataRange.y);
                        testValue.parsed = testValue.number.ToString();
                    }

                    // App friends keep a value already present under the same name, while the loop
                    // for the other friends overwrites it.
                    if(!friend.dataDict.ContainsKey(data.dataName)) {
                        friend[data.dataName] = testValue;
                    }
                }
            }

            string[] noAppFriendIds = testFriendIds.Split(',');

            for(int i = 0; i < noAppFriendIds.Length; i++) {
                Dictionary<string, object> noAppFriendDict = new Dictionary<string, object>();

                noAppFriendDict.Add("id", noAppFriendIds[i]);
                noAppFriendDict.Add("name", noAppFriendIds[i]);
                noAppFriendDict.Add("picture", pictureURLs[UnityEngine.Random.Range(0, pictureURLs.Length)]);

                SNSUser friend = AddFriend(noAppFriendDict, false);

                foreach(TestData data in testData) {
                    DataStorageValue testValue = new DataStorageValue();

                    testValue.valid = true;

                    if(!string.IsNullOrEmpty(data.dataString)) {
                        testValue.parsed = data.dataString;
                    }
                    else {
                        testValue.number = UnityEngine.Random.Range(data.dataRange.x, data.dataRange.y);
                        testValue.parsed = testValue.number.ToString();
                    }

                    friend[data.dataName] = testValue;
                }
            }

            // Friends are added in this one step, so InvokeUserInfo and InvokeFriendList only log.
            EnterStatus(Status.LoadedInfo);
        }

        protected override void OnEnterLogOut() {
        }

        public override void InvokeUserInfo() {
            Debug.Log("SNSTest : InvokeUserInfo()");
        }

        public override void InvokeFriendList() {
            Debug.Log("SNSTest : InvokeFriendList()");
        }

        public override void SendInvitation(string friendId) {
            Debug.Log("SNSTest : SendInvitation()");

            // Succeeds when the draw is above 0.5, so roughly half of the invitations fail with
            // "Test Error".
            if(UnityEngine.Random.Range(0f, 1f) > 0.5f) {
                ManagerBase<SNSManager>.instance.OnResultInvitation(friendId, true, string.Empty);
            }
            else {
                ManagerBase<SNSManager>.instance.OnResultInvitation(friendId, false, "Test Error");
            }
        }
    }
}
