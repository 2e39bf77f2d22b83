// The game-server stand-in's memory and its answer to each packet unit the client sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	/// <summary>
	/// Users' data, mails and usage logs, kept in memory. Answer turns one packet
	/// unit into its result: {PacketId, Type, Result: "OK", ...}, Type being the request's type.
	/// </summary>
	public class Store
	{
		/// <summary>The packet types the client sends (the wire numbers of NorneFen.Network.PacketType).</summary>
		enum Type
		{
			RequestUserData = 1, RequestFriendData = 11, UploadUserData = 21, RequestMails = 71, UploadMail = 73,
			SendMail = 75, RequestMailCount = 83, UploadLogCount = 501,
		}

		const int PublicFriends = 10, ContentReceived = 3;
		const string DateFormat = "yyyy-MM-dd HH:mm:ss";

		class Value { public string value; public int access; }

		class Mail { public string name, senderId, receiverId, contentType, value; public int status; }

		readonly Server mServer;
		readonly Dictionary<string, Dictionary<string, Value>> mUsers = new Dictionary<string, Dictionary<string, Value>>();
		readonly List<Mail> mMails = new List<Mail>();
		/// <summary>When a sender last sent a receiver mail of a content type.</summary>
		readonly Dictionary<(string, string, string), DateTime> mSendDates = new Dictionary<(string, string, string), DateTime>();
		readonly List<Dictionary<string, JsonElement>> mLogs = new List<Dictionary<string, JsonElement>>();

		public Store(Server server)
		{
			mServer = server;
		}

		public Dictionary<string, object> Answer(Dictionary<string, JsonElement> unit)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			result["PacketId"] = Int(unit, "PacketId");
			result["Type"] = Int(unit, "Type");
			result["Result"] = "OK";
			string userId = Str(unit, "UserId");
			if (string.IsNullOrEmpty(userId))
				return Fail(result, "no user");
			switch ((Type)Int(unit, "Type")) {
			case Type.RequestUserData:
				result["Datas"] = new List<object> { UserDatas(userId, Str(unit, "Keys"), 0) };
				break;
			case Type.RequestFriendData:
				result["Datas"] = Ids(Str(unit, "Friends")).Select(id => FriendDatas(userId, id, Str(unit, "Keys"))).ToList();
				break;
			case Type.UploadUserData:
				foreach (JsonProperty data in unit["Datas"].EnumerateObject())
					User(userId)[data.Name] = new Value { value = data.Value.GetProperty("Value").GetString(), access = data.Value.GetProperty("Access").GetInt32() };
				break;
			case Type.RequestMails:
				result["Datas"] = mMails.Where(m => m.receiverId == userId).Select(m => new Dictionary<string, object> {
					{ "Name", m.name }, { "ContentType", m.contentType }, { "Status", m.status },
					{ "ReceiverId", m.receiverId }, { "SenderId", m.senderId }, { "MailValue", m.value },
				}).ToList();
				break;
			case Type.UploadMail:
				Mail mail = mMails.Find(m => m.name == Str(unit, "Name") && m.receiverId == userId);
				if (mail == null)
					return Fail(result, "no mail " + Str(unit, "Name"));
				mail.status = Int(unit, "Status");
				result["Name"] = mail.name;
				result["Status"] = mail.status;
				break;
			case Type.SendMail:
				mMails.RemoveAll(m => m.name == Str(unit, "Name"));
				mMails.Add(new Mail { name = Str(unit, "Name"), senderId = userId, receiverId = Str(unit, "ReceiverId"), contentType = Str(unit, "ContentType"), value = Str(unit, "MailValue"), status = Int(unit, "Status") });
				mSendDates[(userId, Str(unit, "ReceiverId"), Str(unit, "ContentType"))] = mServer.utcNow;
				result["Name"] = Str(unit, "Name");
				break;
			case Type.RequestMailCount:
				result["Count"] = mMails.Count(m => m.receiverId == userId && m.status != ContentReceived);
				break;
			case Type.UploadLogCount:
				mLogs.Add(unit);
				break;
			default:
				return Fail(result, "unknown packet type " + Int(unit, "Type"));
			}
			return result;
		}

		static Dictionary<string, object> Fail(Dictionary<string, object> result, string error)
		{
			result["Result"] = error;
			return result;
		}

		Dictionary<string, Value> User(string userId)
		{
			Dictionary<string, Value> user;
			if (!mUsers.TryGetValue(userId, out user))
				mUsers.Add(userId, user = new Dictionary<string, Value>());
			return user;
		}

		/// <summary>{UserId, Datas: {key: {Value}}}: the user's values of the keys (all when none), open to access.</summary>
		Dictionary<string, object> UserDatas(string userId, string keys, int access)
		{
			List<string> wanted = Ids(keys);
			Dictionary<string, object> datas = new Dictionary<string, object>();
			foreach (KeyValuePair<string, Value> data in User(userId))
				if (data.Value.access >= access && (wanted.Count == 0 || wanted.Contains(data.Key)))
					datas[data.Key] = new Dictionary<string, object> { { "Value", data.Value.value } };
			return new Dictionary<string, object> { { "UserId", userId }, { "Datas", datas } };
		}

		/// <summary>A friend's values open to friends, and when the asking user last sent the friend each content type.</summary>
		Dictionary<string, object> FriendDatas(string userId, string friendId, string keys)
		{
			Dictionary<string, object> datas = UserDatas(friendId, keys, PublicFriends);
			datas["MailSendInfos"] = mSendDates.Where(p => p.Key.Item1 == userId && p.Key.Item2 == friendId)
				.Select(p => new Dictionary<string, object> { { "ContentType", p.Key.Item3 }, { "SendDate", p.Value.ToString(DateFormat) } }).ToList();
			return datas;
		}

		/// <summary>The ids of a comma-separated list, empty ones left out.</summary>
		static List<string> Ids(string list)
		{
			return (list ?? string.Empty).Split(',').Where(id => id.Length > 0).ToList();
		}

		static string Str(Dictionary<string, JsonElement> unit, string field)
		{
			JsonElement value;
			return unit.TryGetValue(field, out value) && value.ValueKind != JsonValueKind.Null ? (value.ValueKind == JsonValueKind.String ? value.GetString() : value.ToString()) : null;
		}

		static int Int(Dictionary<string, JsonElement> unit, string field)
		{
			JsonElement value;
			return unit.TryGetValue(field, out value) && value.ValueKind == JsonValueKind.Number ? value.GetInt32() : 0;
		}
	}
}
