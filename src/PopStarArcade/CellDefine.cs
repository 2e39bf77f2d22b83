using UnityEngine;

namespace PopStarArcade
{
	/// <summary>
	/// None means cell data could not be built; Void is an intended empty space.
	/// </summary>
	public enum GameCellType
	{
		None = 0,	// 픽셀 색상값에 따라 게임셀의 정보가 없을때(생성 오류일 경우)
		Void, 		// 아무것도 없는 빈 공간
		Empty, 		// 블록은 있지만 하단 게임셀이 터져서 빠진 상태
		Blocked,	// 비블록킹 게임셀(잠금 상태)
		Item,		// 물약, 옷, 종이
		Star,		// 점수, 미션용
		Weather,	// 비, 눈
		Letter,		// 특정문자
		Max
	}
	
	/// <summary>
	/// Max is a count sentinel.
	/// </summary>
	public enum GameCellStatus
	{
		Normal = 0,
		Pop,
		Bonus,
		Max
	}
}
