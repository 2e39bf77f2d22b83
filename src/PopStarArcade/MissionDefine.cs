using UnityEngine;

namespace PopStarArcade
{
	public enum MissionRewardType
	{
		Item = 0,
		Value,
		Max
	}
	
	public enum MissionScope
	{
		Achievement = 0,
		Stage,
		Max
	}
	
	/// <summary>
	/// The hundreds group types: 1xx cell clears, 2xx per-game totals, 4xx continuous versions of
	/// the 2xx types, 5xx exact targets.
	/// </summary>
	public enum MissionType
	{
		ClearTypedCell = 100,		// Cell 터트리기
		AllClears	= 101,		// Cell 전부 터트리기
		GameScore = 200,			// 게임 전체 토탈 점수
		StageScore = 201,		// 스테이지 전체 토탈 점수
		WeatherScore = 202,		// 일반 날씨 보너스 토탈 점수
		PopCount = 203,			// 연속으로 몇개를 터트렸나?
		MissionClear = 204,		// 미션을 순차로 클리어 했는가?
		PlayGame = 205,			// 스테이지 플레이
		/// <summary>
		/// Cont values are the 2xx types plus 200, e.g. PopCount 203 and ContPopCount 401 differ by
		/// 198, so that rule does not hold for every pair.
		/// </summary>
		ContStageScore = 400,	// 스테이지(연속) 전체 토탈 점수
		ContPopCount = 401,		// 연속으로 몇개를 터트렸나? (연속)
		ContWeatherScore = 402,	// 일반 날씨 보너스 토탈 점수 (연속)
		ContMissionClear = 403,	// 미션을 순차로 클리어 했는가? (연속)
		ContAllClears	= 404,		// Cell 전부 터트리기 (연속)
		ContPlayGame = 405,			// 스테이지 플레이 (연속)
		AllClearPopCount = 500,		// 올클리어시 몇개나 제거했나?
		ExactScore = 501,			// 정확히 정해진 스코어까지 도달했나?
		/// <summary>
		/// No Max entry; values are sparse, so this enum cannot be used as an array index.
		/// </summary>
		ExactTargetScore = 502		// 정해진 목표 스테이지의 점수까지 도달했나?
	}
}
