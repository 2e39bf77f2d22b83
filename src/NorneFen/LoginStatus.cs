using UnityEngine;

namespace NorneFen
{
	/// <summary>
	/// SNS stages run before the server stages; Done and Failed are the final states.
	/// </summary>
	public enum LoginStatus
	{
		None = 0,
		
		InitializingSNS, // SNS 초기화 in progress
		InitializedSNS, // 서버 연결 전
		
		/// <summary>
		/// LogginIn is spelled as it stands.
		/// </summary>
		LogginInSNS, //  SNS 로그인 in progress
		DownloadingSNS, //  SNS 데이터 다운로드 in progress
		LoggedInSNS,  // SNS 로그인 완료
		SNSFailed, // SNS 작업 실패
		
		ConnectingServer, // 서버 연결 in progress
		ConnectingServerFailed, // 서버 연결 실패
		DownloadingServer, // 서버 데이터 다운로드 in progress
		DownloadingServerFailed, // 서버 데이터 다운로드 실패
		
		Done, // 로그인을 끝내면 Done
		Failed, // 로그인 실패
		
		Max
	}

}
