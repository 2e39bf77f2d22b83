/*
 * Network packet identifiers: most requests use an odd number and their result the next even one,
 * for example RequestMails 71 and RequestMailsResult 72, grouped in blocks per feature.
 */
namespace NorneFen
{
	namespace Network
	{
		public enum PacketType //int
		{
			RequestUserData = 1,
			RequestUserDataResult = 2,
			RequestGlobalData = 3,
			RequestGlobalDataResult = 4,
			RequestFriendData = 11,
			RequestFriendDataResult = 12,

			UploadUserData = 21,
			UploadUserDataResult = 22,
			
			DeleteUserData = 31,
			DeleteUserDataResult = 32,
			
			UploadFile = 41,
			UploadFileResult = 42,
			
			DeleteFile = 43,
			DeleteFileResult = 44,
			
			UploadEvaluation = 51,
			UploadEvaluationResult = 52,
			UploadEvaluations = 55,
			
			Evaluate = 53,
			EvaluateResult = 54,
			
			RequestEvaluationData = 61,
			RequestEvaluationDataResult = 62,
			RequestEvaluationDatas = 63,
			RequestEvaluationDatasResult = 64,
			
			RequestMails = 71,
			RequestMailsResult = 72,
			
			UploadMail = 73,
			UploadMailResult = 74,
			
			SendMail = 75,
			SendMailResult = 76,
			
			DeleteMail = 77,
			DeleteMailResult = 78,
			
			RequestMailCount = 83,
			RequestMailCountResult = 84,

			/// <summary>
			/// SessionInfo, Join, SetCallback and DeleteCallback have no paired result value, and
			/// neither does UploadEvaluations.
			/// </summary>
			SessionInfo = 89,

			Join = 91,
			SetCallback = 93,
			DeleteCallback = 95,
			
			UploadLogCount = 501,
			UploadLogCountResult = 502,
			
			/// <summary>
			/// Error sits at 999, just below Max at 1000 and apart from the paired ranges.
			/// </summary>
			Error = 999,
			
			Max = 1000
		}
	}
}
