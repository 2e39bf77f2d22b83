/*
 * Records one game's results and stores them as JSON under a key made of a fixed prefix and the
 * game sequence. PSAGameLogs keeps a short history of these logs in ascending sequence order, plus
 * an index string listing their keys separated by '/'. Saving the history writes the index and
 * each dirty log; loading reads the index, rebuilds each log's sequence from its key and loads
 * that log.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using NorneFen;
using MiniJSON;

namespace PopStarArcade
{
	public class PSAGameLog
	{
		public const string KEY_GameLogPrefix = "PSAGameLog_";

		public int			gameSeq;
		/// <summary>
		/// Both times are set when the object is built; LoadLog replaces them with stored values.
		/// </summary>
		public DateTime		startTime = Clock.UtcNow;
		public DateTime		endTime = Clock.UtcNow;
		public int			stages;
		public int			score;
		public int			maxStageScore;
		public int			maxPops;
		public int			maxWeatherScore;
		public int			allClears;
		public int			rests;
		/// <summary>
		/// New logs start dirty; EndStage and EndGame set the flag, SaveLog clears it and LoadLog
		/// clears it once stored data is found.
		/// </summary>
		public bool			dirty = true;

		public string keyString
		{
			get { return KEY_GameLogPrefix + gameSeq; }
		}

		/// <summary>
		/// Stage count and score are overwritten with the running totals, the best values keep
		/// their maximum, and leftover cells add up in rests. Example: rests 5 and a stage leaving
		/// 3 cells give 8.
		/// </summary>
		public void EndStage()
		{
			if (! PSALogic.instance)
			{
				return;
			}
			
			stages			= StageLogic.instance.stage;
			score			= PSALogic.instance.gameFactors.finalScore;
			maxStageScore	= Mathf.Max(maxStageScore, PSALogic.instance.gameFactors.stageScore);
			maxPops			= Mathf.Max(maxPops, PSALogic.instance.maxPopCount);
			maxWeatherScore	= Mathf.Max(maxWeatherScore, GameFXManager.instance.weatherScore);
			
			if (PSALogic.instance.restCellCount == 0)
			{
				++allClears;
			}
			
			rests			+= PSALogic.instance.restCellCount;
			endTime			= Clock.UtcNow;
			dirty			= true;
		}

		public void EndGame()
		{
			if (! PSALogic.instance)
			{
				return;
			}

			endTime			= Clock.UtcNow;
			dirty			= true;
		}

		/// <summary>
		/// force saves even a clean log. Without toServer the log is written private and local;
		/// with it, the default storage options are used. Times use the round-trip "o" format.
		/// </summary>
		public void SaveLog(bool force, bool toServer)
		{
			if (! dirty && ! force)
			{
				return;
			}
			
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("gameSeq",			gameSeq);
			dictionary.Add("startTime",			startTime.ToString("o"));
			dictionary.Add("endTime",			endTime.ToString("o"));
			dictionary.Add("stages",			stages);
			dictionary.Add("score",				score);
			dictionary.Add("maxStageScore",		maxStageScore);
			dictionary.Add("maxPops",			maxPops);
			dictionary.Add("maxWeatherScore",	maxWeatherScore);
			dictionary.Add("allClears",			allClears);
			dictionary.Add("rests",				rests);

			if (! toServer)
			{
				DataStorageManager.instance.SaveString(keyString, Json.Serialize(dictionary), DataAccessLevel.Private, DataStorageFlags.Local);
			}
			else
			{
				DataStorageManager.instance.SaveString(keyString, Json.Serialize(dictionary));
			}

			dirty = false;
		}
		
		public void LoadLog()
		{
			DataStorageValue result = DataStorageManager.instance.LoadString(keyString);
			
			// The dirty flag is cleared only when stored text was found.
			if (result.valid && !string.IsNullOrEmpty(result.parsed))
			{
				Dictionary<string, object> dictionary = Json.Deserialize(result.parsed) as Dictionary<string, object>;
				
				Util.ParseInt(dictionary,		"gameSeq",			ref gameSeq);
				Util.ParseDateTime(dictionary,	"startTime",		ref startTime);
				Util.ParseDateTime(dictionary,	"endTime",			ref endTime);
				Util.ParseInt(dictionary,		"stages",			ref stages);
				Util.ParseInt(dictionary,		"score",			ref score);
				Util.ParseInt(dictionary,		"maxStageScore",	ref maxStageScore);
				Util.ParseInt(dictionary,		"maxPops",			ref maxPops);
				Util.ParseInt(dictionary,		"maxWeatherScore",	ref maxWeatherScore);
				Util.ParseInt(dictionary,		"allClears",		ref allClears);
				Util.ParseInt(dictionary,		"rests",			ref rests);

				dirty = false;
			}
		}
	}

	[Serializable]
	public class PSAGameLogs
	{
		public const string KEY_GameLogs = "PSAGameLogs";

		/// <summary>
		/// At most this many logs are kept; older ones are dropped by AddLog.
		/// </summary>
		public int					maxGameLogs					= 5;
		public List<PSAGameLog>		gameLogs					= new List<PSAGameLog>();

		public void AddLog(PSAGameLog gameLog)
		{
			// Keeps sequences strictly ascending by rejecting any log that is not newer than the
			// last.
			if (gameLogs.Count > 0 && gameLogs[gameLogs.Count - 1].gameSeq >= gameLog.gameSeq)
			{
				return;
			}

			gameLogs.Add(gameLog);

			// Drops the oldest logs and blanks their stored entries. Example: logs 3 to 7 plus a
			// new 8 drop 3.
			while (gameLogs.Count > maxGameLogs)
			{
				DataStorageManager.instance.SaveString(gameLogs[0].keyString, string.Empty, DataAccessLevel.Private, DataStorageFlags.Local);
				gameLogs.RemoveAt(0);
			}
		}
		
		/// <summary>
		/// Builds an index such as "PSAGameLog_3/PSAGameLog_4/"; each log is written only if dirty,
		/// since force is false.
		/// </summary>
		public void SaveLogs(bool toServer)
		{
			string value = string.Empty;

			foreach (PSAGameLog gameLog in gameLogs)
			{
				value += gameLog.keyString + "/";
				gameLog.SaveLog(false, toServer);
			}

			if (! toServer)
			{
				DataStorageManager.instance.SaveString(KEY_GameLogs, value, DataAccessLevel.Private, DataStorageFlags.Local);
			}
			else
			{
				DataStorageManager.instance.SaveString(KEY_GameLogs, value);
			}
		}
		
		public void LoadLogs()
		{
			gameLogs.Clear();

			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_GameLogs);

			if (result.valid && !string.IsNullOrEmpty(result.parsed))
			{
				// The trailing '/' leaves an empty piece, which RemoveEmptyEntries drops; each key
				// minus its prefix is parsed back into a sequence.
				string[] keys = result.parsed.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

				foreach (string key in keys)
				{
					PSAGameLog gameLog = new PSAGameLog();
					gameLog.gameSeq = int.Parse(key.Replace(PSAGameLog.KEY_GameLogPrefix, string.Empty));
					gameLog.LoadLog();
					gameLogs.Add(gameLog);
				}
			}
		}
	}
}
