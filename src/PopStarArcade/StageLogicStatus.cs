using UnityEngine;

namespace PopStarArcade
{
	/// <summary>
	/// PlayGame, StageResult and NextStage loop per stage; GameResult ends the game.
	/// </summary>
	public enum StageLogicStatus
	{
		None = 0,
		Intro, 				// 인트로
		Init,				// 초기 상태
		Ready,				// 스테이지 시작 준비 상태 (Start 호출 가능)
		Start,				// 게임 시작시 준비 (애니메니션 등)
		PlayGame,			// 게임 진행 상태
		StageResult,		// 스테이지 결과 집계 상태
		NextStage,			// 다음 스테이지로
		WaitRetry,			// 재시도 대기
		GameResult,			// 게임 결과 집계 상태
		WaitInput,		// 입력 대기
		NewGame,			// 새로운 게임
		ResumeGame,			// 계속하기 
		LoadGame,			// 이어하기
		Max
	}	
}
