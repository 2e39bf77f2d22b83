using NorneFen.Network;
using UnityEngine;

namespace NorneFen
{
	namespace Mail
	{
		/// <summary>
		/// Ordered so later states imply more progress: ContentReceived follows Received.
		/// </summary>
		public enum MailStatus
		{
			// 받은 메일이 없음
			None = 0,
			// 보낸 메일
			Sended,
			// 받은 메일
			Received,
			// 받은 메일, 컨텐츠도 받음
			ContentReceived,
			// Maximum
			Max

		}
	}
}
