/*
 * A singleton front for the selected social-network backend. It picks one SNSApi among apis by
 * snsType, forwards login calls to it, and stores the user and the friends the backend reports.
 * User info is cached as an id, name and picture URL and mirrored into a self SNSUser. Other users
 * sit in three dictionaries keyed by id, and NewUser refuses any id already present in one of
 * them. Invitation results come back through OnResultInvitation to the callback stored for each
 * friend id. The login methods expect a selected backend, and Awake falls back to "Dummy" when
 * none is selected.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorneFen.SNS
{
    public class SNSManager : ManagerBase<SNSManager>
    {
        public Texture2D basePicture;

        /// <summary>
        /// Must name SNSUser or a subclass with a parameterless constructor, since NewUser builds
        /// users through Activator.CreateInstance.
        /// </summary>
        public static Type userType = typeof(SNSUser);

        protected IDictionary mUserInfo = null;
        protected string mUserId = null;
        protected string mUserName = null;
        protected string mUserPictureURL = null;

        protected SNSUser mSelfFriend = null;

        public EventDelegates0 onLoadedInfo = new EventDelegates0();

        public EventDelegates1<string> onFailedLogin = new EventDelegates1<string>();

        [SerializeField]
        public string snsType {
            get {
                return api ? api.snsType : string.Empty;
            }
            set {
                // The current backend is logged out before switching, and then only the backend
                // whose snsType matches stays enabled. If none matches, every backend is disabled
                // and the selected index is left as it was.
                if(api && api.isActive && api.status != Status.LogOut) {
                    api.EnterStatus(Status.LogOut);
                }

                for(int i = 0; i < apis.Length; i++) {
                    if(apis[i].snsType == value) {
                        mSelectedApi = i;

                        apis[i].enabled = true;
                    }
                    else {
                        apis[i].enabled = false;
                    }
                }
            }
        }

        public SNSApi[] apis = new SNSApi[0];

        protected int mSelectedApi = -1;

        public SNSApi api {
            get {
                if(mSelectedApi < 0 || mSelectedApi >= apis.Length) {
                    return null;
                }

                return apis[mSelectedApi];
            }
        }

        public IDictionary userInfo {
            get {
                return mUserInfo;
            }
            set {
                mUserInfo = value;

                // Reading selfFriend here creates the self user on first use, from the value just
                // stored.
                selfFriend.userInfo = mUserInfo;

                if(mUserInfo == null) {
                    mUserId = string.Empty;
                    mUserName = string.Empty;
                    mUserPictureURL = string.Empty;
                } else {
                    // These go through the selected api, so its idKey, nameKey and pictureUrlKey
                    // decide which entries are read.
                    mUserId = GetId(userInfo);
                    mUserName = GetName(userInfo);
                    mUserPictureURL = GetPictureURL(userInfo);
                }
            }
        }

        public string userId {
            get {
                return mUserId;
            }
        }

        public string userName {
            get {
                return mUserName;
            }
        }

        public string userPictureURL {
            get {
                return mUserPictureURL;
            }
        }

        /// <summary>
        /// Built on first access and never placed in the friend dictionaries. Creation logs an
        /// error and yields null if the id is already held there.
        /// </summary>
        public SNSUser selfFriend {
            get {
                if(mSelfFriend == null) {
                    mSelfFriend = NewUser(userInfo);

                    if(mSelfFriend == null) {
                        Debug.LogException(new Exception("SNSManager.selfFriend error : NewUser() failed !!!"));
                        return null;
                    }

                    mSelfFriend.selfUser = true;
                    mSelfFriend.appFriend = true;
                    mSelfFriend.userInfo = userInfo;
                }

                return mSelfFriend;
            }
        }

        public bool invite {
            get {
                return api ? api.invite : false;
            }
        }

        public Status status {
            get {
                return api ? api.status : Status.None;
            }
        }

        public string error {
            get {
                return api ? api.error : string.Empty;
            }
        }

        public void Initialize() {
            // A backend whose logic is not running is started. One that is already running is sent
            // back to None, which GetNextStatus follows with Initializing.
            if(!api.isActive) {
                api.EnterLogic();
            }
            else if(api.status != Status.None) {
                api.EnterStatus(Status.None);
            }
        }

        public void Login() {
            if(api.status != Status.LoggingIn) {
                api.EnterStatus(Status.LoggingIn);
            }
        }

        public void Logout() {
            if(api.status != Status.LogOut) {
                api.EnterStatus(Status.LogOut);
            }
        }

        public bool IsLoggedIn() {
            return api.IsLoggedIn();
        }

        public void InvokeUserInfo() {
            // Clearing first empties the cached id, name and URL until the backend supplies new
            // info.
            userInfo = null;

            api.InvokeUserInfo();
        }

        public void InvokeFriendList() {
            // Friends are emptied before the backend refills them; users added with AddUser are
            // kept.
            ClearFriends();

            api.InvokeFriendList();
        }

        public string GetId(IDictionary dict) {
            return api.GetId(dict);
        }

        public string GetName(IDictionary dict) {
            return api.GetName(dict);
        }

        public string GetPictureURL(IDictionary dict) {
            return api.GetPictureURL(dict);
        }

        public void OnLoadedInfo() {
            if(onLoadedInfo != null) {
                onLoadedInfo.Invoke();
            }
        }

        public void OnFailedLogin(string error) {
            if(onFailedLogin != null) {
                onFailedLogin.Invoke(error);
            }
        }

        public void RefreshSNSApis() {
            apis = GetComponentsInChildren<SNSApi>();
        }

        protected override void Awake() {
            base.Awake();

            for(int i = 0; i < apis.Length; i++) {
                if(apis[i]) {
                    // Only the backend at the selected index stays enabled, and null slots are
                    // skipped.
                    apis[i].enabled = mSelectedApi == i;
                }
            }

            // If no backend is selected by now, the snsType setter selects the one named "Dummy",
            // if apis holds one.
            if(!api) {
                snsType = "Dummy";
            }
        }

        public void SendInvitation(string friendId, Action<string, bool, string> invitationCB) {
            if(!invite) {
                // The caller is still answered, so whatever it waits on ends.
                if(invitationCB != null) {
                    invitationCB(friendId, false, "invitations are off");
                }
                return;
            }

            // A new callback replaces any earlier one for the same friend. Without a callback, an
            // earlier one stays in place.
            if(invitationCB != null) {
                mInvitationCB.Remove(friendId);
                mInvitationCB.Add(friendId, invitationCB);
            }

            api.SendInvitation(friendId);
        }

        private Dictionary<string, Action<string, bool, string>> mInvitationCB = new Dictionary<string, Action<string, bool, string>>();

        /// <summary>
        /// A result with no stored callback is dropped. Otherwise the callback runs and is then
        /// removed.
        /// </summary>
        public void OnResultInvitation(string friendId, bool result, string error) {
            if(!mInvitationCB.ContainsKey(friendId)) {
                return;
            }

            mInvitationCB[friendId](friendId, result, error);
            mInvitationCB.Remove(friendId);
        }

        /// <summary>
        /// Holds users added by AddUser, who are not friends; ClearFriends keeps them.
        /// </summary>
        protected Dictionary<string, SNSUser> mNoFriendDict = new Dictionary<string, SNSUser>();
        protected Dictionary<string, SNSUser> mAppFriendDict = new Dictionary<string, SNSUser>();
        protected Dictionary<string, SNSUser> mNoAppFriendDict = new Dictionary<string, SNSUser>();

        public Dictionary<string, SNSUser> CloneFriendsDict(bool appFriend, bool includeSelf) {
            // Starts from the app friends, and with appFriend false the non-app friends are added
            // too. includeSelf stores selfFriend under userId, which must not already be a key,
            // since Dictionary.Add throws on duplicates.
            Dictionary<string, SNSUser> friendDict = new Dictionary<string, SNSUser>(mAppFriendDict);

            if(includeSelf) {
                friendDict.Add(userId, selfFriend);
            }

            if(!appFriend) {
                foreach(KeyValuePair<string, SNSUser> pair in mNoAppFriendDict) {
                    friendDict.Add(pair.Key, pair.Value);
                }
            }

            return friendDict;
        }

        /// <summary>
        /// Each flag picks its part independently, in the order self, app friends, non-app friends.
        /// </summary>
        public List<SNSUser> CloneFriendsList(bool includeSelf, bool appFriend, bool noAppFriend) {
            List<SNSUser> friendList = new List<SNSUser>();

            if(includeSelf) {
                friendList.Add(selfFriend);
            }

            if(appFriend) {
                foreach(KeyValuePair<string, SNSUser> pair in mAppFriendDict) {
                    friendList.Add(pair.Value);
                }
            }

            if(noAppFriend) {
                foreach(KeyValuePair<string, SNSUser> pair in mNoAppFriendDict) {
                    friendList.Add(pair.Value);
                }
            }

            return friendList;
        }

        /// <summary>
        /// Ids are joined with commas: app friends {A, B} and non-app {C} give "A,B" for appFriend
        /// true and "A,B,C" for false.
        /// </summary>
        public string GetFriendIds(bool appFriend) {
            string friendIds = string.Empty;

            foreach(KeyValuePair<string, SNSUser> pair in mAppFriendDict) {
                if(friendIds != string.Empty) {
                    friendIds += ",";
                }

                friendIds += pair.Key;
            }

            if(appFriend) {
                return friendIds;
            }

            foreach(KeyValuePair<string, SNSUser> pair in mNoAppFriendDict) {
                if(friendIds != string.Empty) {
                    friendIds += ",";
                }

                friendIds += pair.Key;
            }

            return friendIds;
        }

        public void ClearFriends() {
            mAppFriendDict.Clear();
            mNoAppFriendDict.Clear();
        }

        public virtual SNSUser NewUser(IDictionary userInfo) {
            if(!api) {
                return null;
            }

            string id = api.GetId(userInfo);

            // A duplicate in any of the three dictionaries returns null with a warning, which
            // makes AddUser and AddFriend skip that entry.
            if(mNoFriendDict.ContainsKey(id) || mAppFriendDict.ContainsKey(id) || mNoAppFriendDict.ContainsKey(id)) {
                Debug.LogWarning("SNSManager.NewUser() warning : already added user '" + id + "' !!!");

                return null;
            }

            SNSUser friend = Activator.CreateInstance(userType) as SNSUser;

            if(friend == null) {
                Debug.LogException(new Exception("SNSManager.NewUser() error : registered userType '" + userType.ToString() + "' is not a subclass of SNSUser !!!"));
            }

            friend.userInfo = userInfo;

            return friend;
        }

        public virtual SNSUser AddUser(IDictionary friendDict, bool appFriend) {
            SNSUser friend = NewUser(friendDict);

            if(friend == null) {
                return null;
            }

            mNoFriendDict.Add(friend.id, friend);

            return friend;
        }

        public virtual SNSUser AddFriend(IDictionary friendDict, bool appFriend) {
            SNSUser friend = NewUser(friendDict);

            if(friend == null) {
                return null;
            }

            friend.friend = true;
            // appFriend also decides which dictionary holds the friend.
            friend.appFriend = appFriend;

            if(appFriend) {
                mAppFriendDict.Add(friend.id, friend);
            }
            else {
                mNoAppFriendDict.Add(friend.id, friend);
            }

            return friend;
        }

        public virtual bool RemoveFriend(IDictionary friendDict) {
            // Tries app friends first, then non-app friends. Users added by AddUser are never
            // removed here.
            string id = api.GetId(friendDict);

            if(mAppFriendDict.Remove(id)) {
                return true;
            }

            if(mNoAppFriendDict.Remove(id)) {
                return true;
            }

            return false;
        }

        public virtual SNSUser GetFriend(string id) {
            // The self user is matched by userId before the friend dictionaries are searched.
            if(id == userId) {
                return selfFriend;
            }

            SNSUser friend;

            if(mAppFriendDict.TryGetValue(id, out friend)) {
                return friend;
            }

            if(mNoAppFriendDict.TryGetValue(id, out friend)) {
                return friend;
            }

            return null;
        }
    }
}
