/*
 * Records a summary of each finished stage (stage score, largest pop, weather score and
 * stage-mission score) in a capped list that the Cont* missions read back from the newest end.
 * EndStage builds the entry from live game state, trims the oldest entries beyond maxStageLogs,
 * and saves. SaveLogs writes every entry as one JSON array under KEY_StageLogs, and LoadLogs
 * replaces the list with what it reads from there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using NorneFen;
using MiniJSON;

namespace PopStarArcade
{
	/// <summary>
	/// The logs of the last finished stages, oldest first, stored as one JSON list.
	/// </summary>
	[Serializable]
	public class PSAStageLogs
	{
		public const string KEY_StageLogs = "PSAStageLogs";

		public int					maxStageLogs				= 10;
		public List<PSAStageLog>	stageLogs					= new List<PSAStageLog>();

		/// <summary>
		/// Logs the stage just finished and saves; only the newest maxStageLogs are kept.
		/// </summary>
		public void EndStage()
		{
			MissionManager missionManager = MissionManager.instance;

			PSAStageLog stageLog = new PSAStageLog();
			stageLog.score			= PSALogic.instance.gameFactors.stageScore;
			stageLog.maxPops		= PSALogic.instance.maxPopCount;
			stageLog.weatherScore	= GameFXManager.instance.weatherScore;
			// Stores 0 when the stage mission was not cleared, which ContMissionClear reads as a
			// break in the run.
			stageLog.missionScore	= missionManager.stageMissionCleared ? missionManager.stageMission.score : 0;
			stageLogs.Add(stageLog);

			// With maxStageLogs at 10, an eleventh entry drops index 0, the oldest.
			while (stageLogs.Count > maxStageLogs)
			{
				stageLogs.RemoveAt(0);
			}

			SaveLogs();
		}

		public void SaveLogs()
		{
			List<object> list = new List<object>();

			foreach (PSAStageLog stageLog in stageLogs)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("score",			stageLog.score);
				dictionary.Add("maxPops",		stageLog.maxPops);
				dictionary.Add("weatherScore",	stageLog.weatherScore);
				dictionary.Add("missionScore",	stageLog.missionScore);
				list.Add(dictionary);
			}

			DataStorageManager.instance.SaveString(KEY_StageLogs, Json.Serialize(list));
		}

		public void LoadLogs()
		{
			// Cleared first, so a missing or empty save leaves an empty list.
			stageLogs.Clear();

			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_StageLogs);

			if (result.valid && !string.IsNullOrEmpty(result.parsed))
			{
				List<object> list = Json.Deserialize(result.parsed) as List<object>;

				// Each array element is cast to a dictionary by the foreach, so every element must
				// be a JSON object.
				foreach (Dictionary<string, object> dictionary in list)
				{
					PSAStageLog stageLog = new PSAStageLog();
					Util.ParseInt(dictionary,	"score",		ref stageLog.score);
					Util.ParseInt(dictionary,	"maxPops",		ref stageLog.maxPops);
					Util.ParseInt(dictionary,	"weatherScore",	ref stageLog.weatherScore);
					Util.ParseInt(dictionary,	"missionScore",	ref stageLog.missionScore);
					stageLogs.Add(stageLog);
				}
			}
		}
	}
}
