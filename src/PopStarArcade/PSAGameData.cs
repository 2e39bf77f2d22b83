/*
 * Keeps the player's saved game data (opened letters, item counts, lifetime stats, score rank,
 * weekly best score, achievements and invitations) and moves each between memory and
 * DataStorageManager as JSON or plain strings under fixed keys. Awake loads most of it, Start
 * loads achievements, and each switch of the login status to Done reloads all of it, invitations
 * included. The game-flow methods NewGame, StartGame, NewStage, EndStage and EndGame update the
 * current PSAGameLog, the retained log history and the PSAGameStats totals, and save after their
 * changes. PSAGameStats holds counters and records plus averages rebuilt from the retained logs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using NorneFen;
using MiniJSON;

namespace PopStarArcade
{
	/// <summary>
	/// Counters and best values for the player; the four averages are not written by SaveStats and
	/// exist only after CalculateAverage runs.
	/// </summary>
	public class PSAGameStats
	{
		public int				playedGames;
		public int				playedStages;
		public int				maxScore;
		public int				maxStageScore;
		public int				maxPops;
		public int				maxWeatherScore;
		public int 				allClears;
		public int				maxAllClears;
		public DateTime			lastPlayDate;
		public int				contPlayDates;
		public int				contAllClears;
		public int				allClearStageSeq;

		public float			averageScore;
		public float			averageStageScore;
		public float			averageRests;
		public float			averageAllClears;

		public PSAGameStats()
		{
		}
		
		/// <summary>
		/// Each log adds its total score and its per-stage score, rests and all-clears, then each
		/// sum is divided by the log count. Example: logs (score 300, stages 3, rests 6) and (score
		/// 100, stages 1, rests 0) give averageScore 200, averageStageScore (100 + 100) / 2 = 100
		/// and averageRests (2 + 0) / 2 = 1.
		/// </summary>
		public void CalculateAverage(List<PSAGameLog> gameLogs)
		{
			averageScore		= 0;
			averageStageScore	= 0;
			averageRests		= 0;
			averageAllClears	= 0;

			// An empty list leaves every average at zero instead of dividing by a zero count.
			if (gameLogs.Count == 0)
			{
				return;
			}
			
			foreach (PSAGameLog gameLog in gameLogs)
			{
				if (gameLog.stages == 0)
				{
					// A log with no stages is counted as one stage so the per-stage divisions stay
					// finite; this writes back into the passed log object.
					gameLog.stages = 1;
				}

				averageScore		+= gameLog.score;
				averageStageScore	+= (float)gameLog.score / gameLog.stages;
				averageRests		+= (float)gameLog.rests / gameLog.stages;
				averageAllClears	+= (float)gameLog.allClears / gameLog.stages;
			}
			
			averageScore		/= gameLogs.Count;
			averageStageScore	/= gameLogs.Count;
			averageRests		/= gameLogs.Count;
			averageAllClears	/= gameLogs.Count;
		}
	}

	public class PSAGameData : MonoBehaviour
	{
		public const string		KEY_Letter			= "PSALetter";
		public const string		KEY_Item			= "PSAItem";
		public const string		KEY_Stats			= "PSAStats";
		public const string		KEY_Ranks			= "PSARanks";
		public const string		KEY_Achievements	= "PSAAchievements";
		public const string		KEY_Invitation		= "PSAInvitation";
		/// <summary>
		/// Instance field rather than const; SaveWeekMaxScore stores this key with public access
		/// and the network flag, unlike the other keys.
		/// </summary>
		public		string		keyMaxScore			= "maxScore";

		public	PSAGameStats		stats				= new PSAGameStats();
		public	PSAGameLog			gameLog;
		public	PSAGameLogs			gameLogs			= new PSAGameLogs();
		public	PSAStageLogs		stageLogs			= new PSAStageLogs();
		/// <summary>
		/// Best total game score for the key above; only EndStage raises it.
		/// </summary>
		public	int					weekMaxScore;

		public int gameSeq
		{
			get { return stats.playedGames; }
		}

		public int stageSeq
		{
			get { return stats.playedStages; }
		}

		/// <summary>
		/// The setter saves only when the value changes; LoadRanks writes mScoreRank directly so
		/// that loading does not trigger a save.
		/// </summary>
		public int scoreRank
		{
			get { return mScoreRank; }
			set
			{
				if (mScoreRank == value)
				{
					return;
				}

				mScoreRank = value;
				SaveRanks();
			}
		}

		/// <summary>
		/// Entry i is the opened flag for character position i of a letters string, stored as a
		/// string of '1' and '0'.
		/// </summary>
		protected	List<bool>	mLetterOpened		= new List<bool>();
		private		int			mScoreRank;
		/// <summary>
		/// While true, SaveItems writes nothing, so a save requested while LoadItems is still
		/// applying counts is skipped.
		/// </summary>
		private		bool		mIsLoadingItem;

		/// <summary>
		/// Achievements wait for Start and invitations are only loaded after login; the login
		/// handler added here is removed in OnDestroy.
		/// </summary>
		protected virtual void Awake()
		{
			LoadWeekMaxScore();
			LoadLetter();
			LoadItems();
			LoadStats();
			LoadRanks();
			LoginManager.instance.onChangeStatus.Add(OnChangeLoginStatus);
		}

		protected virtual void Start()
		{
			LoadAchievements();
		}

		protected virtual void OnDestroy()
		{
			// The Unity null check covers a LoginManager that is already destroyed during
			// teardown.
			if (LoginManager.instance)
			{
				LoginManager.instance.onChangeStatus.Remove(OnChangeLoginStatus);
			}
		}

		private void OnChangeLoginStatus(LoginStatus prevStatus, LoginStatus nextStatus)
		{
			// Only a change into Done reloads data; every other transition is ignored.
			if (nextStatus != LoginStatus.Done)
			{
				return;
			}

			LoadWeekMaxScore();
			LoadLetter();
			LoadItems();
			LoadStats();
			LoadRanks();
			LoadInvitations();
			LoadAchievements();
		}
		
		/// <summary>
		/// Indices the list never reached read as not opened.
		/// </summary>
		public bool IsLetterOpened(int index)
		{
			if (index < 0 || index >= mLetterOpened.Count)
			{
				return false;
			}
			
			return mLetterOpened[index];
		}
		
		public void OpenLetter(int index)
		{
			if (index < 0)
			{
				return;
			}
			
			// Pads with false so any non-negative index can be set. Example: opening index 3 on an
			// empty list gives false, false, false, true, saved as "0001".
			while (index >= mLetterOpened.Count)
			{
				mLetterOpened.Add(false);
			}
			
			mLetterOpened[index] = true;
			SaveLetter();
		}
		
		/// <summary>
		/// Opens the first matching position not yet opened and returns it, or -1 when none is
		/// left. Example: letters "POPSTAR" and 'P' return 0, then 2, then -1.
		/// </summary>
		public int OpenLetter(string letters, char letter)
		{
			for (int i = 0; i < letters.Length; ++i)
			{
				if (letters[i] != letter || IsLetterOpened(i))
				{
					continue;
				}
				
				OpenLetter(i);
				return i;
			}
			
			return -1;
		}
		
		/// <summary>
		/// Clears memory only; storage keeps the old flags until the next SaveLetter writes an
		/// empty string.
		/// </summary>
		public void ClearLetter()
		{
			mLetterOpened.Clear();
		}
		
		public void SaveLetter()
		{
			string value = string.Empty;
			
			for (int i = 0; i < mLetterOpened.Count; ++i)
			{
				value += mLetterOpened[i] ? "1" : "0";
			}
			
			DataStorageManager.instance.SaveString(KEY_Letter, value);
		}
		
		public void LoadLetter()
		{
			mLetterOpened.Clear();
			
			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_Letter);
			
			if (result.valid)
			{
				// Any character other than '1' loads as not opened; an invalid result leaves the
				// list empty.
				for (int i = 0; i < result.parsed.Length; ++i)
				{
					mLetterOpened.Add(result.parsed[i] == '1' ? true : false);
				}
			}
		}

		/// <summary>
		/// Items that use coins are skipped; the heart regeneration start time goes under
		/// "heartTime", which LoadItems reads back.
		/// </summary>
		public void SaveItems()
		{
			if (mIsLoadingItem)
			{
				return;
			}

			Dictionary<string, object> dictionary = new Dictionary<string, object>();

			foreach (KeyValuePair<string, ItemInstance> pair in ItemManager.instance.itemDictionary)
			{
				if (pair.Value.itemTemplate.useCoin)
				{
					continue;
				}

				dictionary.Add(pair.Key, pair.Value.itemCount);
			}

			dictionary.Add("heartTime", ItemManager.instance.heart.regenerationTimer.startTime.ToString());
			DataStorageManager.instance.SaveString(KEY_Item, Json.Serialize(dictionary));
		}

		public void LoadItems()
		{
			mIsLoadingItem = true;

			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_Item);
			
			if (result.valid && ! string.IsNullOrEmpty(result.parsed))
			{
				Dictionary<string, object> dictionary = (Dictionary<string, object>) Json.Deserialize(result.parsed);

				foreach (KeyValuePair<string, object> pair in dictionary)
				{
					// Each key is treated as an item template guid; keys with no template are
					// logged and skipped.
					ItemTemplate itemTemplate = ItemManager.instance.GetTemplateByGuid(pair.Key) as ItemTemplate;

					if (! itemTemplate)
					{
						Debug.LogWarning("PSAGameData.LoadItems() warning : item template not exist '" + pair.Key + "' !!!");
						continue;
					}

					// MiniJSON gives integers back as long, so the value is converted before it is
					// used as an int count.
					ItemManager.instance.SetItemCount(itemTemplate, (int) Convert.ChangeType(pair.Value, typeof(int)));
				}

				// The current time is only a default; CheckPlay runs only when a stored heart time
				// parses.
				DateTime time = Clock.UtcNow;

				if (Util.ParseDateTime(dictionary, "heartTime", ref time))
				{
					ItemManager.instance.heart.CheckPlay(time, true);
				}
			}

			mIsLoadingItem = false;
		}

		/// <summary>
		/// Averages are not stored; LoadStats recomputes them from the game logs.
		/// </summary>
		public void SaveStats()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("playedGames",		stats.playedGames);
			dictionary.Add("playedStages",		stats.playedStages);
			dictionary.Add("maxScore",			stats.maxScore);
			dictionary.Add("maxStageScore",		stats.maxStageScore);
			dictionary.Add("maxPops",			stats.maxPops);
			dictionary.Add("maxWeatherScore",	stats.maxWeatherScore);
			dictionary.Add("allClears",			stats.allClears);
			dictionary.Add("maxAllClears",		stats.maxAllClears);
			dictionary.Add("contAllClears",		stats.contAllClears);
			dictionary.Add("allClearStageSeq",	stats.allClearStageSeq);
			dictionary.Add("lastPlayDate",		stats.lastPlayDate.ToString());
			dictionary.Add("contPlayDates",		stats.contPlayDates);

			DataStorageManager.instance.SaveString(KEY_Stats, Json.Serialize(dictionary));
		}

		public void LoadStats()
		{
			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_Stats);
			
			if (result.valid && ! string.IsNullOrEmpty(result.parsed))
			{
				Dictionary<string, object> dictionary = (Dictionary<string, object>) Json.Deserialize(result.parsed);
				Util.ParseInt(dictionary,		"playedGames",		ref stats.playedGames);
				Util.ParseInt(dictionary,		"playedStages",		ref stats.playedStages);
				Util.ParseInt(dictionary,		"maxScore",			ref stats.maxScore);
				Util.ParseInt(dictionary,		"maxStageScore",	ref stats.maxStageScore);
				Util.ParseInt(dictionary,		"maxPops",			ref stats.maxPops);
				Util.ParseInt(dictionary,		"maxWeatherScore",	ref stats.maxWeatherScore);
				Util.ParseInt(dictionary,		"allClears",		ref stats.allClears);
				Util.ParseInt(dictionary,		"maxAllClears",		ref stats.maxAllClears);
				Util.ParseInt(dictionary,		"contAllClears",	ref stats.contAllClears);
				Util.ParseInt(dictionary,		"allClearStageSeq",	ref stats.allClearStageSeq);
				Util.ParseDateTime(dictionary,	"lastPlayDate",		ref stats.lastPlayDate);
				Util.ParseInt(dictionary,		"contPlayDates",	ref stats.contPlayDates);
			}

			// The current game's log is rebuilt from the latest game sequence and filled with
			// whatever was stored under its key, so NewStage and EndStage have a log to update
			// after startup.
			gameLog = new PSAGameLog();
			gameLog.gameSeq = gameSeq;
			gameLog.LoadLog();

			gameLogs.LoadLogs();
			stageLogs.LoadLogs();
			stats.CalculateAverage(gameLogs.gameLogs);
		}

		public void SaveWeekMaxScore()
		{
			DataStorageManager.instance.SaveString(keyMaxScore, weekMaxScore.ToString(), DataAccessLevel.PublicAll, DataStorageFlags.Network);
		}

		public void LoadWeekMaxScore()
		{
			DataStorageValue result = DataStorageManager.instance.LoadString(keyMaxScore);
			
			if (result.valid && !string.IsNullOrEmpty(result.parsed))
			{
				// When the text doesn't parse, TryParse sets weekMaxScore to 0.
				int.TryParse(result.parsed, out weekMaxScore);
			}
		}

		/// <summary>
		/// Adds one stage to the lifetime total and to the current log, then saves the log locally
		/// before checking it against StageLogic; a corrected stage count reaches storage only with
		/// a later SaveLog.
		/// </summary>
		public void NewStage()
		{
			++stats.playedStages;
			Debug.Log("PSAGameData.NewStage() info : StageSeq (" + stageSeq + ")");
			
			gameLog.stages++;
			gameLog.SaveLog(true, false);
			
			if (StageLogic.instance	&& gameLog.stages != StageLogic.instance.stage)
			{
				Debug.LogError("PSAGameData.NewStage() error : GameLog stages (" + gameLog.stages + ") is not equal to StageLogic stage (" + StageLogic.instance.stage + ") !!!");
				gameLog.stages = StageLogic.instance.stage;
			}
			
			SaveStats();
		}

		/// <summary>
		/// Copies the stage results into the log and saves it with the server flag, then raises
		/// each record the log beats. An all-clear counts once per stage sequence, because
		/// allClearStageSeq stops a second call for the same stage from counting again; a stage
		/// with cells left resets the streak. Example: clears on stages 5 and 6, then cells left on
		/// 7, give contAllClears 1, 2, 0 and maxAllClears 2.
		/// </summary>
		public void EndStage()
		{
			if (!PSALogic.instance)
			{
				return;
			}

			gameLog.EndStage();
			gameLog.SaveLog(true, true);
			stageLogs.EndStage();

			if (gameLog.score > stats.maxScore)
			{
				stats.maxScore = gameLog.score;
			}

			// The weekly best is saved to the network at once instead of waiting for SaveStats.
			if (gameLog.score > weekMaxScore)
			{
				weekMaxScore = gameLog.score;
				SaveWeekMaxScore();
			}
			
			if (gameLog.maxStageScore > stats.maxStageScore)
			{
				stats.maxStageScore = gameLog.maxStageScore;
			}
			
			if (gameLog.maxPops > stats.maxPops)
			{
				stats.maxPops = gameLog.maxPops;
			}
			
			if (gameLog.maxWeatherScore > stats.maxWeatherScore)
			{
				stats.maxWeatherScore = gameLog.maxWeatherScore;
			}

			if (PSALogic.instance.restCellCount == 0)
			{
				if (stats.allClearStageSeq != stageSeq)
				{
					stats.allClearStageSeq = stageSeq;
					++stats.allClears;
					++stats.contAllClears;
				}
			}
			else
			{
				stats.contAllClears = 0;
			}

			if (stats.contAllClears > stats.maxAllClears)
			{
				stats.maxAllClears = stats.contAllClears;
			}

			SaveStats();
		}
		
		/// <summary>
		/// The new game sequence equals the incremented playedGames, so the new log gets a key of
		/// its own.
		/// </summary>
		public void NewGame()
		{
			++stats.playedGames;
			Debug.Log("PSAGameData.NewGame() info : GameSeq (" + gameSeq + ")");

			gameLog = new PSAGameLog();
			gameLog.gameSeq = gameSeq;
			gameLog.SaveLog(true, false);

			SaveStats();
		}
		
		/// <summary>
		/// Compares calendar dates only. The same day returns without saving, so the new time stays
		/// in memory only; a gap of one day extends the daily streak and a longer gap restarts it
		/// at 1. Example: last play at 23:00 on the 10th and now 01:00 on the 11th gives 1 day, +1;
		/// a first play from the default date gives a huge gap, so the streak becomes 1.
		/// </summary>
		public void StartGame()
		{
			if (gameLog ==  null)
			{
				gameLog = new PSAGameLog();
				gameLog.gameSeq = gameSeq;
			}

			DateTime oldTime = stats.lastPlayDate;
			stats.lastPlayDate = Clock.Now;
			
			TimeSpan timeSpan = stats.lastPlayDate.Date - oldTime.Date;
			
			if (timeSpan.TotalDays == 0)
			{
				return;
			}
			
			if (timeSpan.TotalDays > 1)
			{
				stats.contPlayDates = 1;
			}
			else
			{
				++stats.contPlayDates;
			}
			
			SaveStats();
		}
		
		/// <summary>
		/// With simulate set, the log's end time and the averages change but the log is neither
		/// added to the history nor saved, so the averages leave this game out. AddLog also ignores
		/// a log whose sequence is not newer than the last one.
		/// </summary>
		public void EndGame(bool simulate)
		{
			if (! PSALogic.instance)
			{
				return;
			}

			gameLog.EndGame();
			
			if (! simulate)
			{
				gameLogs.AddLog(gameLog);
			}

			stats.CalculateAverage(gameLogs.gameLogs);

			if (! simulate)
			{
				gameLogs.SaveLogs(true);
				SaveStats();
			}
		}

		public void SaveRanks()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("score", scoreRank);

			DataStorageManager.instance.SaveString(KEY_Ranks, Json.Serialize(dictionary));
		}

		public void LoadRanks()
		{
			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_Ranks);

			if (result.valid && ! string.IsNullOrEmpty(result.parsed))
			{
				Dictionary<string, object> dictionary = (Dictionary<string, object>) Json.Deserialize(result.parsed);

				// The current rank is the fallback; mScoreRank changes only when "score" parses,
				// and the setter is bypassed so nothing is saved back.
				int value = scoreRank;

				if (Util.ParseInt(dictionary, "score", ref value))
				{
					mScoreRank = value;
				}
			}
		}

		/// <summary>
		/// Stored as nested JSON: achievement name, then level name, then that level's counters and
		/// date.
		/// </summary>
		public void SaveAchievements()
		{
			Dictionary<string, object> achievements = new Dictionary<string, object>();

			foreach (MissionData achievement in MissionManager.instance.achievements)
			{
				Dictionary<string, object> levels = new Dictionary<string, object>();

				foreach (MissionLevel level in achievement.missionLevels)
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary.Add("accomCount",	level.accomCount);
					dictionary.Add("accomDate",		level.accomDate.ToString());
					dictionary.Add("accomGame",		level.accomGame);
					dictionary.Add("accomStage",	level.accomStage);
					dictionary.Add("accomAction",	level.accomAction);
					dictionary.Add("rewardedCount",	level.rewardedCount);
					dictionary.Add("count",			level.count);
					levels.Add(level.levelName, dictionary);
				}

				achievements.Add(achievement.missionName, levels);
			}

			DataStorageManager.instance.SaveString(KEY_Achievements, Json.Serialize(achievements));
		}
		
		/// <summary>
		/// UpdateReceivableCount runs on both exits, including when nothing is stored; achievements
		/// or levels not found by name are logged and skipped.
		/// </summary>
		public void LoadAchievements()
		{
			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_Achievements);

			if (! result.valid || string.IsNullOrEmpty(result.parsed))
			{
				MissionManager.instance.UpdateReceivableCount();
				return;
			}

			Dictionary<string, object> achievements = (Dictionary<string, object>) Json.Deserialize(result.parsed);

			foreach (KeyValuePair<string, object> levelsPair in achievements)
			{
				MissionData achievement = MissionManager.instance.GetAchievement(levelsPair.Key);
				
				if (achievement == null)
				{
					Debug.LogWarning("PSAGameData.LoadAchievements() warning : can't find achievement '" + levelsPair.Key + "' !!!");
					continue;
				}
				
				Dictionary<string, object> levels = (Dictionary<string, object>) levelsPair.Value;

				foreach (KeyValuePair<string, object> dictionaryPair in levels)
				{
					MissionLevel level = achievement.GetLevel(dictionaryPair.Key);
					
					if (level == null)
					{
						Debug.LogWarning("PSAGameData.LoadAchievements() warning : can't find level '" + levelsPair.Key + "." + dictionaryPair.Key + "' !!!");
						continue;
					}

					Dictionary<string, object> dictionary = (Dictionary<string, object>) dictionaryPair.Value;

					// accomCount goes through a local and is assigned only when parsing succeeds,
					// unlike the fields passed by ref below.
					int countValue = 0;

					if (Util.ParseInt(dictionary, "accomCount", ref countValue))
					{
						level.accomCount = countValue;
					}

					Util.ParseDateTime(dictionary,	"accomDate",		ref level.accomDate);
					Util.ParseInt(dictionary,		"accomGame",		ref level.accomGame);
					Util.ParseInt(dictionary,		"accomStage",		ref level.accomStage);
					Util.ParseInt(dictionary,		"accomAction",		ref level.accomAction);
					Util.ParseInt(dictionary,		"rewardedCount",	ref level.rewardedCount);
					Util.ParseInt(dictionary,		"count",			ref level.count);
				}
			}

			MissionManager.instance.UpdateReceivableCount();
		}

		/// <summary>
		/// Friends with no "Invitation" mail info are left out; the rest are keyed by friend id.
		/// </summary>
		public void SaveInvitations()
		{
			Dictionary<string, object> invitation = new Dictionary<string, object>();
			List<NorneFen.SNS.SNSUser> clone = NorneFen.SNS.SNSManager.instance.CloneFriendsList(false, true, true);
			
			foreach (NorneFen.SNS.SNSUser friend in clone)
			{
				Dictionary<string, object> info = friend.GetMailInfo("Invitation");
				
				if (info != null)
				{
					invitation.Add(friend.id, info);
				}
			}

			DataStorageManager.instance.SaveString(KEY_Invitation, Json.Serialize(invitation));
		}

		/// <summary>
		/// Only OnChangeLoginStatus calls this; each step drops data that doesn't fit: a non-object
		/// root, unknown friend ids and non-object entries.
		/// </summary>
		public void LoadInvitations()
		{
			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_Invitation);

			if (! result.valid || string.IsNullOrEmpty(result.parsed))
			{
				return;
			}

			Dictionary<string, object> dictionary = Json.Deserialize(result.parsed) as Dictionary<string, object>;

			if (dictionary == null)
			{
				return;
			}

			foreach (KeyValuePair<string, object> pair in dictionary)
			{
				NorneFen.SNS.SNSUser friend = NorneFen.SNS.SNSManager.instance.GetFriend(pair.Key);

				if (friend == null)
				{
					continue;
				}

				Dictionary<string, object> info = pair.Value as Dictionary<string, object>;

				if (info == null)
				{
					continue;
				}

				friend.SetMailInfo("Invitation", info);
			}
		}
	}
}
