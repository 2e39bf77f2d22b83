using UnityEngine;

namespace PopStarArcade
{
	/// <summary>
	/// Groups are numbered by hundreds; Stage_Failure and Stage_Intro count on from 1010 to 1011
	/// and 1012.
	/// </summary>
	public enum EventType
	{
		None = 0,
		
		// 인벤토리 업데이트
		InventoryUpdate = 100,
	
		// 인트로
		Intro_CameraMove = 1000,
		
		// 스테이지 이벤트 
		Stage_Success = 1010,
		Stage_Failure,
		Stage_Intro,
		
		// 획득한 미션 
		Mission_Accomplished = 1100,
		
		// 토탈 점수 추가
		Bonus_Score = 1200,
		
		// 게임 CELL 이벤트 셀 팝
		Game_PopCells = 1300,
		/// <summary>
		/// Game_CellBonus is 1311, so Max is set to 1312.
		/// </summary>
		Game_CellPop = 1310,
		Game_CellBonus,
		Max = 1312
	}
}
