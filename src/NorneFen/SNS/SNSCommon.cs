/*
 * Defines the shared base for social-network backends and one backend, named "Facebook", that
 * supplies only its type name. SNSApi runs its login flow as a status machine over Status:
 * GetNextStatus moves None to Initializing and LoggedIn to LoadingInfo. It offers an enter hook
 * and a leave hook for each status, which subclasses override. User data and friends are stored in
 * the SNSManager singleton, which this class reads and writes through, and the key names for id,
 * name and picture can be set per backend.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorneFen.Logic;

namespace NorneFen.SNS
{
    [ExecuteInEditMode]
    public class FacebookManager : SNSApi
    {
        public override string snsType {
            get {
                return "Facebook";
            }
        }

        public FacebookManager() {
        }
    }

    public abstract class SNSApi : LogicStatusBase<Status>
    {
        public bool invite = true;

        public abstract string snsType {
            get;
        }

        /// <summary>
        /// Reads and writes go to SNSManager, whose setter also refreshes the cached id, name and
        /// picture URL.
        /// </summary>
        public IDictionary userInfo {
            get {
                return ManagerBase<SNSManager>.instance.userInfo;
            }
            set {
                ManagerBase<SNSManager>.instance.userInfo = value;
            }
        }

        /// <summary>
        /// Subclasses set this before failing; OnEnterLoginFailed passes it on to
        /// SNSManager.OnFailedLogin.
        /// </summary>
        protected string mError = null;

        public string error {
            get {
                return mError;
            }
        }

        /// <summary>
        /// These are the keys GetId, GetName and GetPictureURL look up in user dictionaries;
        /// SNSDummy writes its user under the same keys.
        /// </summary>
        public string idKey = "id";
        public string nameKey = "name";
        public string pictureUrlKey = "picture";

        public virtual bool IsLoggedIn() {
            Debug.LogException(new Exception("SNSApi.IsLoggedIn() exception : no implementation !!!"));

            return false;
        }
        public virtual void InvokeUserInfo() {
            Debug.LogException(new Exception("SNSApi.InvokeUserInfo() exception : no implementation !!!"));
        }
        public virtual void InvokeFriendList() {
            Debug.LogException(new Exception("SNSApi.InvokeFriendList() exception : no implementation !!!"));
        }

        public virtual void SendInvitation(string friendId) {
            Debug.LogException(new Exception("SNSApi.InvokeFriendList() exception : no implementation !!!"));
        }

        /// <summary>
        /// Every status other than None and LoggedIn maps to itself.
        /// </summary>
        public override Status GetNextStatus(Status status) {
            switch(status) {
                case Status.None:
                    return Status.Initializing;
                case Status.LoggedIn:
                    return Status.LoadingInfo;
                default:
                    return status;
            }
        }

        protected virtual void OnEnterInitializing() {
            Debug.LogException(new Exception("SNSApi.OnEnterInitializing() exception : no implementation !!!"));
        }

        protected virtual void OnLeaveInitializing() {
        }

        protected virtual void OnEnterInitialized() {
        }

        protected virtual void OnLeaveInitialized() {
        }

        protected virtual void OnEnterLoggingIn() {
            Debug.LogException(new Exception("SNSApi.OnEnterLoggingIn() exception : no implementation !!!"));
        }

        protected virtual void OnLeaveLoggingIn() {
        }

        protected virtual void OnEnterLoggedIn() {
        }

        protected virtual void OnLeaveLoggedIn() {
        }

        protected virtual void OnEnterLogOut() {
            Debug.LogException(new Exception("SNSApi.OnEnterLogOut() exception : no implementation !!!"));
        }

        protected virtual void OnLeaveLogOut() {
        }

        protected virtual void OnEnterLoginFailed() {
            ManagerBase<SNSManager>.instance.OnFailedLogin(error);
        }

        protected virtual void OnLeaveLoginFailed() {
        }

        /// <summary>
        /// Starts fetching both the user info and the friend list; this hook does not itself enter
        /// LoadedInfo.
        /// </summary>
        protected virtual void OnEnterLoadingInfo() {
            InvokeUserInfo();
            InvokeFriendList();
        }

        protected virtual void OnLeaveLoadingInfo() {
        }

        /// <summary>
        /// Entering LoadedInfo fires the SNSManager.onLoadedInfo listeners.
        /// </summary>
        protected virtual void OnEnterLoadedInfo() {
            ManagerBase<SNSManager>.instance.OnLoadedInfo();
        }

        protected virtual void OnLeaveLoadedInfo() {
        }

        public SNSUser AddFriend(IDictionary friendDict, bool appFriend) {
            return ManagerBase<SNSManager>.instance.AddFriend(friendDict, appFriend);
        }

        public void ClearFriends() {
            ManagerBase<SNSManager>.instance.ClearFriends();
        }

        public virtual string GetId(IDictionary dict) {
            // A missing key or a null dict gives an empty id, as in GetPictureURL.
            if(dict == null || !dict.Contains(idKey)) {
                return string.Empty;
            }

            return dict[idKey].ToString();
        }

        public virtual string GetName(IDictionary dict) {
            if(!dict.Contains(nameKey)) {
                return string.Empty;
            }

            return dict[nameKey].ToString();
        }

        public virtual string GetPictureURL(IDictionary dict) {
            if(dict == null) {
                return string.Empty;
            }

            if(!dict.Contains(pictureUrlKey)) {
                return string.Empty;
            }

            return dict[pictureUrlKey].ToString();
        }
    }
}
