using UnityEngine;

namespace PopStarArcade
{
	// 점수 타입
	public enum PSAScoreType
	{
		Pop = 0, 		// 팝
		Mission,		// 미션
		Weather,		// 날씨
		ClearBonus,	// 클리어 보너스
		Max
	}
}
