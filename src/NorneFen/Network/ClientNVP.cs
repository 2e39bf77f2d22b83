/*
 * Batches game-server requests into JSON arrays, posts them over HTTP with Unity's WWW, and routes
 * each reply entry back to the request that made it. Each public request method builds a
 * dictionary with PreparePacket and passes it to QueuePacket. QueuePacket wraps it as a PacketUnit
 * and appends it to the last open Packet in mSendQueue. Every frame, Update walks the queue and
 * CheckPacket decides whether each packet is sent, held or dropped. SendPacket posts it and passes
 * the reply through OnSendResult and OnReceive, which remove the units answered with Result "OK".
 * Units that are not answered stay and are resent until their PacketConfig expires them. File
 * uploads skip the queue and use their own coroutine.
 */
using NorneFen.Network;
using NorneFen.SNS;
using NorneFen.Util;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;


namespace NorneFen.Network
{
    /// <summary>
    /// Holds the session id, the two login-data flags and the outgoing queue. Several login state
    /// changes clear that queue, which drops every request made before them.
    /// </summary>
    public class ClientNVP : ClientApi
    {
        /// <summary>
        /// Limits on how long a PacketUnit may keep being resent. A value of zero or less in either
        /// field turns that limit off, and IsExpired treats a null config as never expiring.
        /// </summary>
        [System.Serializable]
        public class PacketConfig
        {
            /// <summary>
            /// Compared with PacketUnit.sentCount, which counts resend checks and not the first
            /// send. With a value of 3, a unit goes out at most four times and is dropped at its
            /// fourth resend check.
            /// </summary>
            public int maxSendCount;
            /// <summary>
            /// Measured from PacketUnit.queueTime and not from the last send, so resending a unit
            /// does not extend its lifetime.
            /// </summary>
            public float timeoutSeconds;

            public PacketConfig(int maxSendCount, float timeoutSeconds)
            {
                this.maxSendCount = maxSendCount;
                this.timeoutSeconds = timeoutSeconds;
            }
        }

        [System.Serializable]
        public class PacketConfigTyped : PacketConfig
        {
            /// <summary>
            /// Key used by BuildPacketConfig to index mPacketConfigs, and matched by MakePacketUnit
            /// against the request's "Type" value.
            /// </summary>
            public PacketType packetType;

            public PacketConfigTyped(PacketType packetType, int maxSendCount, float timeoutSeconds)
                : base(maxSendCount, timeoutSeconds)
            {
                this.packetType = packetType;
            }
        }

        public class PacketUnit
        {
            /// <summary>
            /// Set by QueuePacket or MakePacket. RemovePacketUnit and OnUploadResult reach the
            /// owning Packet through it.
            /// </summary>
            public Packet packet;                                   // 소속된 Packet 클래스

            public PacketConfig packetConfig;                       // 패킷 설정

            public int packetId;                                    // NVP 프로토콜에서 사용하는 패킷 ID
            public float queueTime;                                 // 큐에 넣은 시각
            public int sentCount;                                   // 서버로 전송한 횟수
            public Dictionary<string, object> json;                 // 패킷 내부 데이터
            public onResult OnResult;                               // 서버에서 결과 수신되면 호출되는 함수
            public object arg;                                      // 서버 결과 핸들러에 넘겨주는 인자값

            public PacketUnit()
            {
            }

            /// <summary>
            /// With addCount true, the call also counts one more resend attempt, so CheckPacket
            /// calls it once per unit per resend check. With the default config (0, 30) there is no
            /// count limit, and a unit queued at Time.time 100 expires on any check made after 130.
            /// </summary>
            public bool IsExpired(bool addCount)
            {
                if (packetConfig == null)
                {
                    return false;
                }

                if (addCount)
                {
                	sentCount++;
                }
                
                // Either limit on its own is enough to expire the unit. Because a limit of 0 is
                // skipped, PacketConfig(0, 0) never expires.
                if ((packetConfig.maxSendCount > 0 && sentCount > packetConfig.maxSendCount) ||
                    (packetConfig.timeoutSeconds > 0 && (Time.time - queueTime) > packetConfig.timeoutSeconds))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// One HTTP request's worth of units, sent as the JSON array of the units' dictionaries in
        /// list order. packetUnitDict maps packetId to its unit so that a reply entry can be
        /// matched. Both collections must change together, as they do in QueuePacket, MakePacket
        /// and RemovePacketUnit.
        /// </summary>
        public class Packet
        {
            public WWW www;                                         // WWW 인스턴스
            public float queueTime;                                 // 큐에 넣은 시각
            public float sentTime;                                  // 서버에 보낸 시각
            public int sentCount;                                   // 서버로 전송한 횟수
            /// <summary>
            /// SendPacket sets this while a request is in flight. Update skips such packets, and
            /// QueuePacket starts a new packet instead of adding to one.
            /// </summary>
            public bool isProcessing;                               // 패킷 전송 처리중인지 결과 기다리는 중일때 true

            public List<PacketUnit> packetUnits = new List<PacketUnit>();   // 이 패킷에 포함된 패킷유닛 리스트
            public Dictionary<int, PacketUnit> packetUnitDict = new Dictionary<int, PacketUnit>();  // 이 패킷에 포함된 패킷유닛 딕셔너리(캐시)
            public WWWForm form = new WWWForm();                    // WWW에 사용하기 위한 WWWForm 인스턴스

            /// <summary>
            /// Set whenever the unit list changes, so the json getter serializes again only after a
            /// change.
            /// </summary>
            private bool mIsDirty;
            private string mJson;

            public int serverOKCount;                               // 성공을 보고한 횟수
            public int serverErrorCount;                            // 실패를 보고한 횟수

            /// <summary>
            /// For a packet holding units A and B this returns the serialized array [A, B]. After
            /// RemovePacketUnit drops A, the next read returns [B].
            /// </summary>
            public string json
            {
                get
                {
                    if (mIsDirty)
                    {
                        UpdateJson();
                    }
                    return mJson;
                }
            }

            /// <summary>
            /// Serializes each unit's dictionary as it is at this moment. A later change inside a
            /// unit's json shows up in the body only after SetDirty is called again.
            /// </summary>
            public void UpdateJson()
            {
                List<object> list = new List<object>();

                foreach (PacketUnit pu in packetUnits)
                {
                    list.Add(pu.json);
                }
                mJson = MiniJSON.Json.Serialize(list);
                mIsDirty = false;
            }

            public void SetDirty()
            {
                mIsDirty = true;
            }
        }

        /// <summary>
        /// Invoked by OnReceive with the unit and its reply entry after the type switch. It runs
        /// whether or not that entry was handled successfully.
        /// </summary>
        public delegate void onResult(PacketUnit packetUnit, Dictionary<string, object> data);

        /// <summary>
        /// A value of 0 means no session, and isConnected then returns false. Only a Join reply
        /// sets it here. PreparePacket copies the current value into each request when the request
        /// is built.
        /// </summary>
        private int mSessionId;                                     // NVP 접속에 사용하는 세션 ID
        /// <summary>
        /// OnReceive reports OnLoadedInfo only while status is LoadingInfo and both this flag and
        /// mReceiveFriendsData are true.
        /// </summary>
        private bool mReceiveUserData;                              // 로그인 시 유저 데이터 수신여부(보고 싶은 데이터가 없으면 서버에 요청 안보낼수도 있기 때문에 대기를 계속할수 없으니 여기서 플래그 관리)
        private bool mReceiveFriendsData;                           // 로그인 시 친구 데이터 수신여부(위와 동일)
        private WWW mWWW;

        /// <summary>
        /// Both queued packets and file uploads are posted to this URL.
        /// </summary>
        public string serverURL = "http://game-server.example";    // 서버 URL
        /// <summary>
        /// In the code this spaces resends of the same Packet. CheckPacket holds a packet that has
        /// already been sent until this many seconds have passed since its last send. A packet that
        /// was never sent, or one reset by QueuePacket, goes out at once.
        /// </summary>
        public float packetDelay = 10f;                             // 한 패킷을 보내고 다른 패킷을 보내기 전에 대기하는 시간(플레이어가 너무 오래 기다리게 할수는 없으니 Delay가 큰 값은 오지 않도록 하기)
        /// <summary>
        /// With 10, an eleventh request queued while the last packet still holds ten unsent units
        /// starts a new Packet.
        /// </summary>
        public int maxUnitsInPacket = 10;                           // 하나의 패킷에 포함할 수 있는 패킷 유닛 갯수
        /// <summary>
        /// Used for any packet type that has no entry in mPacketConfigs: no send-count limit, and a
        /// 30-second timeout counted from queueing.
        /// </summary>
        public PacketConfig defaultConfig = new PacketConfig(0, 30);// 모든 패킷 타입에 적용될 기본 설정
        /// <summary>
        /// Inspector-editable list that BuildPacketConfig copies into mPacketConfigs, so later
        /// edits take effect only after it runs again. With packetDelay at 10 and a 5-second
        /// timeout, a unit whose first send gets no OK is usually dropped at its first resend
        /// check. By then at least ten seconds have passed since it was queued.
        /// </summary>
        public PacketConfigTyped[] packetConfigs = new PacketConfigTyped[]
        {
            // 특별한 설정을 갖는(기본설정보다 먼저 보내도 되는) 패킷을 설정
            new PacketConfigTyped(PacketType.UploadEvaluation, 0, 5),
            new PacketConfigTyped(PacketType.Evaluate, 0, 5),
            new PacketConfigTyped(PacketType.RequestEvaluationData, 0, 5),
            new PacketConfigTyped(PacketType.RequestEvaluationDatas, 0, 5),
            new PacketConfigTyped(PacketType.RequestMails, 0, 5),
            new PacketConfigTyped(PacketType.UploadMail, 0, 5),
            new PacketConfigTyped(PacketType.SendMail, 0, 5),
            new PacketConfigTyped(PacketType.DeleteMail, 0, 5)
        };
        /// <summary>
        /// Lookup filled by BuildPacketConfig and read by MakePacketUnit when each unit is created.
        /// </summary>
        protected Dictionary<PacketType, PacketConfigTyped> mPacketConfigs = new Dictionary<PacketType, PacketConfigTyped>();

        /// <summary>
        /// Update visits packets in list order. Only the last entry can receive new units.
        /// </summary>
        private List<Packet> mSendQueue = new List<Packet>();       // 서버에 보내기 위해 대기중인 패킷 큐

        // 보낸 패킷 횟수. 서버 요청에 사용하는 packetId 변수에 사용되는데 식별에 사용하기 위한 값일 뿐 특별한 의미는 없다.
        private int mPacketCount;

        public override string clientType { get { return "NorneFen_NVP"; } }

        /// <summary>
        /// True once a Join reply has stored a nonzero SessionId. Login and Logout reset it to
        /// false.
        /// </summary>
        public bool isConnected
        {
            get { return (mSessionId != 0); }
        }

        public ClientNVP()
            : base()
        {
        }

        /// <summary>
        /// Rebuilds the lookup from scratch. When a packet type appears twice, the first entry is
        /// kept and the duplicate is logged as an exception without being thrown.
        /// </summary>
        public void BuildPacketConfig()
        {
            mPacketConfigs.Clear();

            foreach (PacketConfigTyped pct in packetConfigs)
            {
                if (mPacketConfigs.ContainsKey(pct.packetType))
                {
                    Debug.LogException(new Exception("ClientNVP.BuildPacketConfig() exception : Packet Type '" + pct.packetType.ToString() + "' is duplicated !!!"));
                }
                else
                {
                    mPacketConfigs.Add(pct.packetType, pct);
                }
            }
        }

        /// <summary>
        /// Builds the lookup here so that MakePacketUnit finds the typed configs. Until it has run,
        /// every unit falls back to defaultConfig.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            BuildPacketConfig();
        }

        //------------------------------------------------ Server API

        // 이 클라이언트의 로그인 시작. 로그인에 대한 코드는 여기서 직접 다루지 않고(서버 실행에 필요한 파라미터가 다를 테니까) ManagerBase<NetworkManager>에 담당
        public override void Login()
        {
            // Resetting both flags makes login completion wait for replies to the new requests
            // rather than relying on earlier ones.
            mReceiveUserData = false;
            mReceiveFriendsData = false;

            // 로그인하여 새로운 세션을 맺는 것이기 때문에, 그 전에 보냈던 패킷들은 모조리 무시. 회원가입 처리도 세션이 맺어지고 나서 보냄.
            mSessionId = 0;
            // The queue is emptied before RequestUserData, so the user-data request goes into a
            // fresh packet carrying SessionId 0.
            ClearPackets();
            // An empty key adds no "Keys" field. OnReceive sees the reply's type, sets
            // mReceiveUserData, and calls OnLoggedIn while status is LoggingIn.
            RequestUserData(string.Empty);
        }

        /// <summary>
        /// Unlike Login, this leaves the send queue as it is. Queued units keep the SessionId they
        /// were built with.
        /// </summary>
        public override void Logout()
        {
            mSessionId = 0;
            mReceiveUserData = false;
            mReceiveFriendsData = false;
        }

        /// <summary>
        /// The friends request supplies the second of the two replies that OnReceive waits for
        /// before it reports OnLoadedInfo.
        /// </summary>
        protected override void OnEnterLoadingInfo()
        {
            // 필요한 유저 데이터 외의 모든 서버 요청 무시
            ClearPackets();

            // 친구 데이터 요청
            RequestFriendsData(mFriendIds, string.Empty);
        }

        /// <summary>
        /// Clearing runs before the base handler, so any request the base handler queues is kept.
        /// </summary>
        protected override void OnEnterLoggingIn()
        {
            // 이전에 요청한 모든 서버 요청 무시
            ClearPackets();

            base.OnEnterLoggingIn();
        }

        /// <summary>
        /// Here clearing runs after the base handler, so anything the base handler queued is
        /// dropped as well. OnEnterLoginFailed below works the same way.
        /// </summary>
        protected override void OnEnterLoadInfoFailed()
        {
            base.OnEnterLoadInfoFailed();

            ClearPackets();
        }

        protected override void OnEnterLoginFailed()
        {
            base.OnEnterLoginFailed();

            ClearPackets();
        }

        // 유저 데이터 요청
        public override int RequestUserData(string key)
        {
            // The returned packetId is the value later passed to OnError, OnLoggedIn and
            // OnLoadedInfo, which lets callers match results to requests.
            Dictionary<string, object> packet = PreparePacket(PacketType.RequestUserData);

            if (!string.IsNullOrEmpty(key))
            {
                packet.Add("Keys", key);
            }
            return QueuePacket(packet).packetId;
        }

        // 전역 데이터 요청
        public override int RequestGlobalData(string userId, string key)
        {
            Dictionary<string, object> packet = PreparePacket(PacketType.RequestGlobalData);

            // "UserIds" is always added, even when userId is null or empty. Only "Keys" is
            // optional.
            packet.Add("UserIds", userId);
            if (!string.IsNullOrEmpty(key))
            {
                packet.Add("Keys", key);
            }
            return QueuePacket(packet).packetId;
        }

        // 친구들 데이터 요청
        public override int RequestFriendData(string friendId, string key)
        {
            // A single friend uses the same request type as a list of friends. The id string is
            // passed through unchanged, so its format is up to the caller.
            return RequestFriendsData(friendId, key);
        }

        // 친구들 데이터 요청
        public override int RequestFriendsData(string friendIds, string key)
        {
            Dictionary<string, object> packet = PreparePacket(PacketType.RequestFriendData);

            packet.Add("Friends", friendIds);
            if (!string.IsNullOrEmpty(key))
            {
                packet.Add("Keys", key);
            }
            return QueuePacket(packet).packetId;
        }

        // 평가 데이터 요청
        public override int RequestEvaluationData(string key, int evalType)
        {
            // Uses a type with a 5-second timeout in packetConfigs. OnReceive hands its reply
            // entry to CacheEvaluationData.
            Dictionary<string, object> packet = PreparePacket(PacketType.RequestEvaluationData);

            packet.Add("Name", key);
            packet.Add("EvalType", evalType);
            return QueuePacket(packet).packetId;
        }

        // 평가 데이터 리스트 요청
        public override int RequestEvaluationData(int evalType, EvaluationOrder order, int startIndex, int count)
        {
            // Order is sent as the enum's integer value. The reply's "Datas" list goes to
            // CacheEvaluationDatas along with the reply's "EvalType".
            Dictionary<string, object> packet = PreparePacket(PacketType.RequestEvaluationDatas);

            packet.Add("EvalType", evalType);
            packet.Add("Order", (int)order);
            packet.Add("Start", startIndex);
            packet.Add("Count", count);
            return QueuePacket(packet).packetId;
        }

        // 유저 데이터 업로드
        public override int UploadUserData(string key, string value, DataAccessLevel accessLevel)
        {
            // For key "score", value "10" and an access level, the request gains "Datas":
            // {"score": {"Value": "10", "Access": <level as int>}}.
            Dictionary<string, object> packet = PreparePacket(PacketType.UploadUserData);
            Dictionary<string, object> accessLevelAndValue = new Dictionary<string, object>();
            Dictionary<string, object> keyValue = new Dictionary<string, object>();

            accessLevelAndValue.Add("Value", value);
            accessLevelAndValue.Add("Access", (int)accessLevel);
            keyValue.Add(key, accessLevelAndValue);
            packet.Add("Datas", keyValue);
            return QueuePacket(packet).packetId;
        }

        // 유저 데이터 삭제
        public override int DeleteUserData(string key)
        {
            Dictionary<string, object> packet = PreparePacket(PacketType.DeleteUserData);

            // As in RequestUserData, an empty key leaves out the "Keys" field entirely.
            if (!string.IsNullOrEmpty(key))
            {
                packet.Add("Keys", key);
            }
            return QueuePacket(packet).packetId;
        }

        // 파일 업로드
        public override int UploadFile(byte[] bytes, string fileName, string url, string mimeType, Action<float> onProgress, Action<bool, string, string> onResult)
        {
            // A url that fails Generic.CheckURL is blanked, and a blank url adds no "Url" field.
            if (!Generic.CheckURL(url))
            {
                url = string.Empty;
            }
            Dictionary<string, object> packet = PreparePacket(PacketType.UploadFile);

            if (!string.IsNullOrEmpty(url))
            {
                packet.Add("Url", url);
            }

            // MakePacket is used instead of QueuePacket, so this packet never enters mSendQueue.
            // Update never resends it, and ProcessUploadFile posts it exactly once.
            PacketUnit packetUnit = MakePacket(packet);
            // The JSON is read once here. Later changes to the unit are not reflected in this
            // form.
            packetUnit.packet.form.AddField("Packet", packetUnit.packet.json);
            // A null byte array becomes an empty one. An empty fileName or mimeType becomes null,
            // which WWWForm.AddBinaryData treats as omitted.
            packetUnit.packet.form.AddBinaryData("UploadFile",
                bytes == null ? new byte[0] : bytes,
                fileName == string.Empty ? null : fileName,
                mimeType == string.Empty ? null : mimeType);

            // OnReceive calls OnUploadResult when this unit's reply entry passes the PacketId and
            // Result checks. arg carries the caller's callback to it.
            packetUnit.OnResult = OnUploadResult;
            packetUnit.arg = onResult;

            // The method returns the id right away. The upload itself starts inside the coroutine.
            StartCoroutine(ProcessUploadFile(packetUnit.packet, onProgress, onResult));
            return packetUnit.packetId;
        }

        private IEnumerator ProcessUploadFile(Packet packet, Action<float> onProgress, Action<bool, string, string> onResult)
        {
            // The request is created no earlier than the end of the current frame.
            yield return new WaitForEndOfFrame();

            packet.www = new WWW(serverURL, packet.form);
            if (onProgress != null)
            {
                while (!packet.www.isDone)
                {
                    onProgress(packet.www.uploadProgress);
                    yield return null;
                }
            }
            else
            {
                yield return packet.www;
            }

            // The reply goes through the same path as queued packets. RemovePacket has no effect
            // here because the packet is not in mSendQueue.
            OnSendResult(packet);

            // A unit still in the packet has failed. This packet is not in the send queue and is
            // never resent, so the caller is told here.
            if (packet.packetUnits.Count > 0 && onResult != null)
            {
                onResult(false, string.Empty, error);
            }
        }

        private IEnumerator ProcessUploadProgress(WWW www, Action<float> onProgress)
        {
            while (!www.isDone)
            {
                onProgress(www.uploadProgress);
                yield return null;
            }
        }

        private void OnUploadResult(PacketUnit packetUnit, Dictionary<string, object> data)
        {
            Action<bool, string, string> onResult = (Action<bool, string, string>)packetUnit.arg;
            if (onResult != null)
            {
                if (string.IsNullOrEmpty(packetUnit.packet.www.error))
                {
                    onResult(true, data["Url"] as string, string.Empty);
                }
                else
                {
                    onResult(false, packetUnit.packet.www.text, packetUnit.packet.www.error);
                }
            }
        }

        // 파일 삭제
        public override int DeleteUploadedFile(string url)
        {
            Dictionary<string, object> packet = PreparePacket(PacketType.DeleteFile);

            // "Url" is sent even when it is null or empty.
            packet.Add("Url", url);
            return QueuePacket(packet).packetId;
        }

        // 평가대상 업로드
        public override int UploadEvaluationData(string key, string userId, int evalType)
        {
            Dictionary<string, object> packet = PreparePacket(PacketType.UploadEvaluation);

            packet.Add("Name", key);
            packet.Add("UserId", userId);
            packet.Add("EvalType", evalType);
            return QueuePacket(packet).packetId;
        }

        // 평가하기
        public override int EvaluateData(string key, int evalType, float evalValue)
        {
            Dictionary<string, object> packet = PreparePacket(PacketType.Evaluate);

            packet.Add("Name", key);
            packet.Add("EvalType", evalType);
            packet.Add("EvalValue", evalValue);
            return QueuePacket(packet).packetId;
        }

        public override int RequestMailCount()
        {
            // RequestMailCount has no typed config, so it uses defaultConfig. RequestMails below
            // has a 5-second timeout.
            Dictionary<string, object> packet = PreparePacket(PacketType.RequestMailCount);
            return QueuePacket(packet).packetId;
        }

        public override int RequestMailDatas()
        {
            Dictionary<string, object> packet = PreparePacket(PacketType.RequestMails);
            return QueuePacket(packet).packetId;
        }

        public override int UploadMailData(string key, int status)
        {
            Dictionary<string, object> packet = PreparePacket(PacketType.UploadMail);

            packet.Add("Name", key);
            // OnReceive reports the echoed Name and Status to OnUploadMailOK only when both are
            // present in the reply.
            packet.Add("Status", status);
            return QueuePacket(packet).packetId;
        }

        public override int SendMailData(string key, string receiverId, string contentType, string value)
        {
            Dictionary<string, object> packet = PreparePacket(PacketType.SendMail);

            packet.Add("Name", key);
            // Status is always MailStatus.Sended for a new mail, whatever the mail's previous
            // state was.
            packet.Add("Status", (int)Mail.MailStatus.Sended);
            packet.Add("ReceiverId", receiverId);
            packet.Add("ContentType", contentType);
            packet.Add("MailValue", value);
            return QueuePacket(packet).packetId;
        }

        public override int DeleteMailData(string key)
        {
            Dictionary<string, object> packet = PreparePacket(PacketType.DeleteMail);

            packet.Add("Name", key);
            return QueuePacket(packet).packetId;
        }

        public override int UploadLogCount(string countType, string actionType, string actionData, int count, int totalCount)
        {
            Dictionary<string, object> packet = PreparePacket(PacketType.UploadLogCount);

            // A new GUID is generated per call. Resends reuse the same dictionary, so a resent
            // unit keeps its LogId.
            packet.Add("LogId", Guid.NewGuid().ToString());
            packet.Add("CountType", countType);
            packet.Add("ActionType", actionType);
            packet.Add("ActionData", actionData);
            packet.Add("Count", count);
            packet.Add("TotalCount", totalCount);
            return QueuePacket(packet).packetId;
        }

        //------------------------------------------------ private methods
        protected override void Update()
        {
            // Each frame, packets that are not in flight are checked and, if CheckPacket allows
            // it, sent.
            base.Update();

            // 패킷 큐에 들어있는 패킷들을 서버로 보내기 시작
            if (mSendQueue.Count == 0)
            {
                return;
            }
            // mSendQueue.Count is re-read on every pass, so a removal inside the loop is accounted
            // for.
            for (int i = 0; i < mSendQueue.Count; i++)
            {
            	Packet packet = mSendQueue[i];

                if (packet.isProcessing)
                {
                    continue;
                }

                bool drop;
                if (!CheckPacket(packet, out drop))
                {
                    if (drop)
                    {
                        // The post-decrement keeps i on the element that slid into the removed
                        // slot.
                        mSendQueue.RemoveAt(i--);
                    }
                    continue;
                }

                // StartCoroutine runs SendPacket up to its first yield, so isProcessing is already
                // true when this returns. That keeps later frames from sending the same packet
                // twice.
                StartCoroutine(SendPacket(packet));
            }
        }

        /// <summary>
        /// Returns true to send now. It returns false with drop false to wait, and false with drop
        /// true when the packet has no units left and should be removed. Example: a packet sent at
        /// Time.time 20 with packetDelay 10 waits at 25, and at 31 its units are counted, expired
        /// ones are dropped, and the rest are resent.
        /// </summary>
        private bool CheckPacket(Packet packet, out bool drop)
        {
            drop = false;
            // A sentTime of 0 marks a first send, or a packet reset by QueuePacket. It goes out
            // without an expiry check and without counting.
            if (packet.sentTime == 0.0f)
            {
                return true;
            }

            if ((Time.time - packet.sentTime) < packetDelay)
            {
                return false;
            }

            // 서버에 응답이 늦거나 없는 패킷 확인. 응답이 없으면 패킷 드롭
            for (int j = 0; j < packet.packetUnits.Count; j++)
            {
                if (packet.packetUnits[j].IsExpired(true))
                {
                    Debug.LogWarning("ClientNVP.Update() warning : packet dropped '" + MiniJSON.Json.Serialize(packet.packetUnits[j].json) + "'");
                    // The post-decrement keeps j on the unit that slid into the removed slot.
                    RemovePacketUnit(packet.packetUnits[j--]);
                    continue;
                }
            }

            // 응답이 없어서 모든 패킷이 드롭되면, 전체 패킷을 드롭해서 다른 패킷이 보내지도록
            if (packet.packetUnits.Count == 0)
            {
                drop = true;
                return false;
            }

            // Restarts the packetDelay wait. SendPacket sets the same time again when it starts.
            packet.sentTime = Time.time;
            return true;
        }

        /// <summary>
        /// Requires "Type" and "PacketId" to be boxed ints, as PreparePacket builds them. A direct
        /// cast of any other numeric type throws.
        /// </summary>
        protected PacketUnit MakePacketUnit(Dictionary<string, object> json)
        {
            PacketUnit packetUnit = new PacketUnit();
            PacketType packetType = (PacketType)((int)json["Type"]);

            PacketConfigTyped ct;

            if (mPacketConfigs.TryGetValue(packetType, out ct))
            {
                packetUnit.packetConfig = ct;
            }
            else
            {
                packetUnit.packetConfig = defaultConfig;
            }
            packetUnit.packetId = (int)json["PacketId"];
            packetUnit.json = json;
            packetUnit.queueTime = Time.time;
            return packetUnit;
        }

        /// <summary>
        /// Builds a one-unit packet that is not added to mSendQueue. UploadFile sends such a packet
        /// itself.
        /// </summary>
        protected PacketUnit MakePacket(Dictionary<string, object> json)
        {
            PacketUnit packetUnit = MakePacketUnit(json);
            Packet packet = new Packet();

            packetUnit.packet = packet;

            packet.queueTime = Time.time;
            packet.packetUnits.Add(packetUnit);
            packet.packetUnitDict.Add(packetUnit.packetId, packetUnit);
            packet.SetDirty();

            return packetUnit;
        }

        /// <summary>
        /// Adds the unit to the last queued packet when that packet is not in flight and has room.
        /// Otherwise it starts a new packet at the end of the queue.
        /// </summary>
        protected PacketUnit QueuePacket(Dictionary<string, object> json)
        {
            PacketUnit packetUnit = MakePacketUnit(json);
            Packet packet = null;

            if (mSendQueue.Count > 0)
            {
                packet = mSendQueue[mSendQueue.Count - 1];
                if (packet.isProcessing || packet.packetUnits.Count >= maxUnitsInPacket)
                {
                    packet = null;
                }
            }

            if (packet == null)
            {
                packet = new Packet();
                packet.queueTime = Time.time;
                mSendQueue.Add(packet);
            }

            packetUnit.packet = packet;

            // Resetting sentTime makes the whole packet, including units already sent, go out on
            // the next Update without waiting for packetDelay.
            packet.sentTime = 0;
            packet.packetUnits.Add(packetUnit);
            packet.packetUnitDict.Add(packetUnit.packetId, packetUnit);
            packet.sentCount = 0;
            packet.SetDirty();

            return packetUnit;
        }

        /// <summary>
        /// Keeps the list and the dictionary in step and marks the packet dirty, so the next send
        /// carries only the remaining units. An emptied packet stays queued until OnSendResult or
        /// CheckPacket removes it.
        /// </summary>
        protected void RemovePacketUnit(PacketUnit packetUnit)
        {
            packetUnit.packet.packetUnits.Remove(packetUnit);
            packetUnit.packet.packetUnitDict.Remove(packetUnit.packetId);
            packetUnit.packet.SetDirty();
        }

        protected void RemovePacket(Packet packet)
        {
            mSendQueue.Remove(packet);
        }

        /// <summary>
        /// The body is rebuilt from packet.json, so units removed by earlier replies are not sent
        /// again.
        /// </summary>
        protected virtual IEnumerator SendPacket(Packet packet)
        {
            Debug.Log("ClientNVP.SendPacket() : " + packet.json);

            packet.isProcessing = true;
            packet.sentTime = Time.time;
            // Each send gets a new form, so a resend carries only the current JSON.
            packet.form = new WWWForm();
            packet.form.AddField("Packet", packet.json);

            packet.www = new WWW(serverURL, packet.form);
            // Suspends until the request finishes, whether it succeeds or fails.
            yield return packet.www;

            OnSendResult(packet);

            // isProcessing stays true through OnSendResult, so QueuePacket does not add units to
            // the packet while its reply is being handled.
            packet.isProcessing = false;
        }

        /// <summary>
        /// A transport error, or a reply that OnReceive does not fully accept, leaves the packet
        /// queued. CheckPacket then resends it after packetDelay, until its units expire.
        /// </summary>
        protected virtual void OnSendResult(Packet packet)
        {
            if (string.IsNullOrEmpty(packet.www.error))
            {
                Debug.Log("ClientNVP.OnSendResult() ok returned : " + packet.www.text);
                packet.serverOKCount++;
                // OnReceive returns true only when every reply entry was handled. Units the reply
                // never mentioned are still in the packet; they are logged, and the packet is
                // removed, so they are not resent.
                if (OnReceive(packet))
                {
                    if (packet.queueTime != 0)
                    {
                        foreach (PacketUnit pu in packet.packetUnits)
                        {
                            Debug.LogWarning("ClientNVP.OnSendResult() warning : packet unit is not empty '" + MiniJSON.Json.Serialize(pu.json) + "' !!!");
                        }
                        RemovePacket(packet);
                    }
                }
            }
            else
            {
            	Debug.LogWarning("ClientNVP.OnSendResult() warning : error returned - " + packet.www.error);
                packet.serverErrorCount++;

                // On a transport error, every unit in the packet is reported with
                // ErrorCode.UNKNOWN and the WWW error text.
                foreach (PacketUnit pu in packet.packetUnits)
                {
                    OnError(pu, ErrorCode.UNKNOWN, packet.www.error);
                }
            }

            // Runs after OnReceive and any unit callbacks have read the response. Callers must not
            // touch packet.www after this point.
            packet.www.Dispose();
            packet.www = null;
        }

        /// <summary>
        /// Only empties the queue. A packet already in flight keeps its coroutine, so its reply is
        /// still handled by OnSendResult.
        /// </summary>
        protected void ClearPackets()
        {
            mSendQueue.Clear();
        }

        /// <summary>
        /// Ids start at 1 because of the pre-increment. SNSManager.instance must exist when a
        /// request is prepared.
        /// </summary>
        protected Dictionary<string, object> PreparePacket(PacketType packetType)
        {
            Dictionary<string, object> packet = new Dictionary<string, object>();

            packet.Add("Type", (int)packetType);
            packet.Add("PacketId", ++mPacketCount);
            packet.Add("SNS", ManagerBase<SNSManager>.instance.snsType);
            packet.Add("GameName", mGameName);
            packet.Add("UserId", mUserId);
            packet.Add("SessionId", mSessionId);
            return packet;
        }

        private void CacheUserData(string key, Dictionary<string, object> json)
        {
            // Each cache method catches its own parse errors and logs them, so one malformed entry
            // does not stop the others from being handled.
            try
            {
                string value = json["Value"] as string;

                Debug.Log("ClientNVP.CacheUserData() - key : '" + key + "' , value : '" + value + "'");
                // The value is cached even when "Value" is missing or not a string, in which case
                // it is cached as null.
                ManagerBase<NetworkManager>.instance.SetUserData(key, value);
            }
            catch (Exception e)
            {
                Debug.LogError("ClientNVP.CacheUserData() error : can't parse data '" + e.ToString() + "' !!!");
            }
        }

        private void CacheGlobalData(Dictionary<string, object> json)
        {
            try
            {
                string userId = json["UserId"] as string;
                Dictionary<string, object> keyValues = json["Datas"] as Dictionary<string, object>;

                // "Datas" maps each key to an object holding "Value". A missing "Datas" throws
                // inside the try and caches nothing for that user.
                foreach(var kv in keyValues)
                {
                    string key = kv.Key;
                    string value = (kv.Value as Dictionary<string, object>)["Value"] as string;

                    Debug.Log("ClientNVP.CacheGlobalData() - key : '" + key + "' , user : '" + userId + "' , value : '" + value + "'");
                    ManagerBase<NetworkManager>.instance.SetGlobalData(userId, key, value);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("ClientNVP.CacheGlobalData() error : can't parse data '" + e.ToString() + "' !!!");
            }
        }

        private void CacheFriendData(Dictionary<string, object> json)
        {
            try
            {
                string friendId = json["UserId"] as string;
                Dictionary<string, object> keyValues = json["Datas"] as Dictionary<string, object>;
                // A missing "MailSendInfos" key throws here, so nothing is cached for that friend.
                List<object> mailInfos = json["MailSendInfos"] as List<object>;

                CacheFriendData(friendId, keyValues, mailInfos);
            }
            catch (Exception e)
            {
                Debug.LogError("ClientNVP.CacheFriendData() error : can't parse data '" + e.ToString() + "' !!!");
            }
        }

        private void CacheFriendData(string friendId, Dictionary<string, object> json, List<object> mailInfos)
        {
            try
            {
                // Key values are stored before the mail infos are read, so a failure in the mail
                // loop still leaves them stored.
                foreach (string key in json.Keys)
                {
                    Dictionary<string, object> value = json[key] as Dictionary<string, object>;

                    ManagerBase<NetworkManager>.instance.SetFriendData(friendId, key, value["Value"] as string);
                }
                foreach (Dictionary<string, object> mi in mailInfos)
                {
                    // Mail infos without "ContentType" are skipped. Each kept info is stored as a
                    // whole dictionary under its ContentType.
                    if (mi == null || !mi.ContainsKey("ContentType"))
                    {
                        continue;
                    }

                    string contentType = (mi["ContentType"]).ToString();

                    ManagerBase<NetworkManager>.instance.SetFriendMailInfo(friendId, contentType, mi);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("ClientNVP.CacheFriendData() error : can't parse data '" + e.ToString() + "' !!!");
            }
        }

        private void CacheEvaluationData(Dictionary<string, object> json)
        {
            try
            {
                string name = json["Name"] as string;
                string userId = json["UserId"] as string;
                // Numeric fields go through Convert.ChangeType because JSON numbers may not arrive
                // boxed as int or float.
                int evalType = (int)Convert.ChangeType(json["EvalType"], typeof(int));
                float value = (float)Convert.ChangeType(json["SelfValue"], typeof(float));
                float avr = (float)Convert.ChangeType(json["AverageValue"], typeof(float));
                int cnt = (int)Convert.ChangeType(json["Count"], typeof(int));
                DateTime regDt = DateTime.Parse(json["RegDt"] as string);

                ManagerBase<NetworkManager>.instance.SetEvaluationData(name, userId, evalType, avr, value, cnt, regDt);
            }
            catch (Exception e)
            {
                Debug.LogError("ClientNVP.CacheEvaluationData() error : can't parse data '" + e.ToString() + "' !!!");
            }
        }

        private void CacheEvaluationDatas(int evalType, List<object> json)
        {
            try
            {
                // A bad entry's own error is caught inside CacheEvaluationData. An element that is
                // not a dictionary throws from the foreach cast, which skips OnEvaluationData.
                foreach (Dictionary<string, object> data in json)
                {
                    CacheEvaluationData(data);
                }
                ManagerBase<NetworkManager>.instance.OnEvaluationData(evalType);
            }
            catch (Exception e)
            {
                Debug.LogError("ClientNVP.CacheEvaluationDatas() error : can't parse data '" + e.ToString() + "' !!!");
            }
        }

        private void CacheMailData(Dictionary<string, object> json)
        {
            try
            {
                string name = json["Name"] as string;
                string contentType = json["ContentType"] as string;
                // Only "Name" and "ContentType" are required. A missing "Status" becomes 0, and
                // missing ids or "MailValue" become null.
                int status = json.ContainsKey("Status") ? (int)Convert.ChangeType(json["Status"], typeof(int)) : 0;
                string receiverId = json.ContainsKey("ReceiverId") ? json["ReceiverId"] as string : null;
                string senderId = json.ContainsKey("SenderId") ? json["SenderId"] as string : null;
                string value = json.ContainsKey("MailValue") ? json["MailValue"] as string : null;

                ManagerBase<NetworkManager>.instance.SetMailData(name, status, receiverId, senderId, contentType, value);
            }
            catch (Exception e)
            {
                Debug.LogError("ClientNVP.CacheMailData() error : can't parse data '" + e.ToString() + "' !!!");
            }
        }

        private void CacheMailDatas(List<object> json)
        {
            // A reply without "Datas" still calls OnMailData, so listeners are notified with
            // nothing added.
            if (json == null)
            {
                ManagerBase<NetworkManager>.instance.OnMailData();
                return;
            }

            try
            {
                foreach (Dictionary<string, object> data in json)
                {
                    CacheMailData(data);
                }
                ManagerBase<NetworkManager>.instance.OnMailData();
            }
            catch (Exception e)
            {
                Debug.LogError("ClientNVP.CacheMailDatas() error : can't parse data '" + e.ToString() + "' !!!");
            }
        }

        private void OnError(PacketUnit packetUnit, ErrorCode errorCode, string errorMsg)
        {
            // Forwards packetId 0 when no unit is known, for example when the reply could not be
            // matched to one.
            Debug.LogError("ClientNVP.OnError() - packet : " + (packetUnit == null ? "<null>" : (packetUnit.json + "'")));
            OnError(packetUnit == null ? 0 : packetUnit.packetId, errorCode, errorMsg);
        }

        private bool OnReceive(Packet packet)
        {
            bool ret = true;

            // The reply body must be a JSON array. If it is a single object or cannot be parsed,
            // the reply fails as an invalid packet.
            List<object> list = Json.Deserialize(packet.www.text) as List<object>;
            if (list == null)
            {
                OnError(null, ErrorCode.PARSING, "Invalid Packet");
                return false;
            }
            for (int i = 0; i < list.Count; i++)
            {
                // An element that is not an object makes the result false without raising an
                // error. Its unit stays in the packet.
                Dictionary<string, object> dict = list[i] as Dictionary<string, object>;
                if (dict == null)
                {
                    ret = false;
                    continue;
                }
                if (!OnReceive(packet, dict))
                {
                    ret = false;
                }
            }
            return ret;
        }

        private bool OnReceive(Packet packet, Dictionary<string, object> data)
        {
            // Every entry needs "PacketId", "Type" and "Result" before it can be matched to a
            // unit.
            if (data == null || !data.ContainsKey("PacketId") || !data.ContainsKey("Type") || !data.ContainsKey("Result"))
            {
                OnError(null, ErrorCode.PARSING, "Invalid Packet");
                return false;
            }

            // Convert.ChangeType accepts whatever numeric type the JSON parser produced, where a
            // direct cast would throw.
            int packetId = (int)Convert.ChangeType(data["PacketId"], typeof(int));
            PacketUnit packetUnit;

            // An entry is matched only against units in this packet. An id belonging to another
            // packet, or to one already removed, is an error.
            if (!packet.packetUnitDict.TryGetValue(packetId, out packetUnit))
            {
                OnError(packetUnit, ErrorCode.PARSING, "Invalid PacketId '" + packetId + "'");
                return false;
            }

            string result = data["Result"] as string;
            // Any Result other than the exact string "OK" is reported with the server's text, and
            // the unit is kept for a resend.
            if (result == null || result != "OK")
            {
                OnError(packetUnit, ErrorCode.CUSTOM, (result == null ? "Result is not string" : result));
                return false;
            }

            string error = "Packet parsing failed";
            bool ret = false;

            object temp;
            // "Datas" is optional. A missing or non-list value leaves datas null, which each case
            // below checks for where it matters.
            data.TryGetValue("Datas", out temp);
            List<object> datas = temp as List<object>;

            // The switch uses the type sent back in the reply, not the type stored in the unit.
            PacketType packetType = (PacketType)(int)Convert.ChangeType(data["Type"], typeof(int));

            switch (packetType)
            {
                case PacketType.RequestUserData:
                    ret = true;
                    // Only the first element of "Datas" is read as the logged-in user.
                    if (datas != null && datas.Count > 0)
                    {
                        Dictionary<string, object> user = datas[0] as Dictionary<string, object>;
                        string userId = user["UserId"] as string;
                        user.TryGetValue("Datas", out temp);
                        // A user without "Datas" has no values to cache.
                        Dictionary<string, object> keyValues = temp as Dictionary<string, object> ?? new Dictionary<string, object>();
                        foreach (string key in keyValues.Keys)
                        {
                            Dictionary<string, object> valueGroups = keyValues[key] as Dictionary<string, object>;
                            if (valueGroups != null)
                            {
                                CacheUserData(key, valueGroups);
                            }
                        }
                    }

                    // The flag is set even when the reply carries no data, so login and loading
                    // are not left waiting.
                    mReceiveUserData = true;
                    if (status == ClientStatus.LoggingIn)
                    {
                        OnLoggedIn(packetUnit.packetId, ErrorCode.OK, string.Empty);
                    }
                    break;

                case PacketType.RequestGlobalData:
                    ret = true;
                    if (datas != null)
                    {
                        foreach (Dictionary<string, object> gd in datas)
                        {
                            CacheGlobalData(gd);
                        }
                    }
                    break;

                case PacketType.RequestFriendData:
                    ret = true;
                    if (datas != null)
                    {
                        foreach (Dictionary<string, object> fd in datas)
                        {
                            CacheFriendData(fd);
                        }
                    }
                    mReceiveFriendsData = true;
                    break;

                case PacketType.UploadUserData:
                    ret = true;
                    break;

                case PacketType.DeleteUserData:
                    ret = true;
                    break;

                case PacketType.Join:
                    // A Join reply without "SessionId" counts as a parse failure and leaves
                    // isConnected unchanged.
                    if (data.ContainsKey("SessionId"))
                    {
                        ret = true;
                        mSessionId = (int)Convert.ChangeType(data["SessionId"], typeof(int));
                    }
                    break;

                case PacketType.Error:
                    if (data.ContainsKey("ErrorCode"))
                    {
                        ret = true;
                        // The server's error code is passed on as text. Because ret is true, the
                        // unit is then removed rather than resent.
                        OnError(packetUnit, ErrorCode.UNKNOWN, data["ErrorCode"] as string);
                    }
                    break;

                case PacketType.SetCallback:
                case PacketType.DeleteCallback:
                    ret = true;
                    break;

                case PacketType.UploadFile:
                case PacketType.DeleteFile:
                    ret = true;
                    break;

                case PacketType.UploadEvaluation:
                case PacketType.UploadEvaluations:
                    ret = true;
                    break;

                case PacketType.RequestEvaluationData:
                    ret = true;
                    CacheEvaluationData(data);
                    break;

                case PacketType.RequestEvaluationDatas:
                    // Without "Datas", ret stays false, so the unit is reported as a parse error
                    // and kept for a resend.
                    if (datas != null)
                    {
                        ret = true;
                        CacheEvaluationDatas((int)Convert.ChangeType(data["EvalType"], typeof(int)), datas);
                    }
                    break;

                case PacketType.SendMail:
                    if (data != null && data.ContainsKey("Name"))
                    {
                        ret = true;
                        ManagerBase<NetworkManager>.instance.OnSendMailOK(data["Name"].ToString());
                    }
                    break;

                case PacketType.RequestMailCount:
                    if (data != null && data.ContainsKey("Count"))
                    {
                        ret = true;
                        ManagerBase<NetworkManager>.instance.OnMailCount((int)Convert.ChangeType(data["Count"], typeof(int)));
                    }
                    break;

                case PacketType.RequestMails:
                    ret = true;
                    // ret is true even when "Datas" is absent. CacheMailDatas then only signals
                    // OnMailData.
                    CacheMailDatas(datas);
                    break;

                case PacketType.UploadMail:
                    if (data != null && data.ContainsKey("Name") && data.ContainsKey("Status"))
                    {
                        ret = true;
                        ManagerBase<NetworkManager>.instance.OnUploadMailOK(data["Name"].ToString(), (int)Convert.ChangeType(data["Status"], typeof(int)));
                    }
                    break;

                case PacketType.DeleteMail:
                    // A "DeleteMail" reply is accepted only if it echoes "Name". Nothing else is
                    // done with it.
                    if (data.ContainsKey("Name"))
                    {
                        ret = true;
                    }
                    break;

                case PacketType.UploadLogCount:
                    ret = true;
                    break;

                default:
                    // An unknown type keeps ret false, and this message is what OnError reports
                    // below.
                    error = "no handler with packetid : " + ((int)packetType).ToString();
                    break;
            }

            // The unit's callback runs before the unit is removed, and it runs even when ret is
            // false.
            if (packetUnit.OnResult != null)
            {
                packetUnit.OnResult(packetUnit, data);
            }

            // This check runs after every handled entry while status is LoadingInfo, once both
            // data flags are set.
            if (status == ClientStatus.LoadingInfo && mReceiveUserData && mReceiveFriendsData)
            {
                OnLoadedInfo(packetUnit.packetId, ErrorCode.OK, string.Empty);
            }

            // Only handled entries leave the packet. A failed unit stays and is resent until its
            // PacketConfig expires it.
            if (ret)
            {
                RemovePacketUnit(packetUnit);
            }
            else
            {
                OnError(packetUnit, ErrorCode.PARSING, error);
            }
            return ret;
        }
    }
}
