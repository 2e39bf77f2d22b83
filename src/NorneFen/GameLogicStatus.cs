namespace NorneFen
{
	namespace GGame
	{
		/// <summary>
		/// Success and Failure come after Bonus, so ordinal comparisons treat them as end states.
		/// </summary>
		public enum GameLogicStatus
		{
			None = 0, //
			Intro, // 인트로
			Init, // 초기 상태
			Ready, // 시작 준비 상태 (Start 호출 가능)
			Playing, // 게임 진행 상태
			Scoring, // 점수 집계 상태
			Checkout, // 결과 집계 상태
			Bonus, // 보너스 이벤트
			Success, // 성공
			Failure, // 실패
			Max
		}
	}
}
