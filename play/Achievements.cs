/*
 * Builds the achievement data and the achievement screens in code. Achievements.Register fills a
 * MissionManager with three medal level types and the list of achievements. Its Mission and Level
 * helpers turn a short name into localisation keys and give every level a coin reward.
 * Scenes.AchievementAlert builds a hidden alert template. Dialogs.Achievements and
 * Dialogs.Statistics build the list and statistics dialogs, wiring each label and sprite into the
 * field of the component that shows it. Register assigns both MissionManager arrays whole, so
 * anything set there before it runs is replaced.
 */
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The achievements as MissionManager's inspector holds them: at least one of each mission
	/// type the checks handle, three level types (bronze, silver, gold), rewards in coins. Names,
	/// descriptions and level names are keys of the localisation table.
	/// </summary>
	public static class Achievements
	{
		/// <summary>
		/// Each Level call reads as (level, target value, in a row, times, coins). For example,
		/// PopCount's Level(2, 10, 1, 1, 10) becomes "Achievement_Level_2" with target value 10,
		/// one in a row, once, and 10 coins. ContPopCount's Level(3, 6, 5, 1, 40) keeps the target
		/// at 6 but needs it five times in a row. Calling Register again gives the same contents,
		/// not duplicates, because both arrays are assigned anew.
		/// </summary>
		public static void Register(MissionManager missions)
		{
			// The index is 0 to 2 and the level number is index + 1, so index 0 gets
			// "Achievement_Level_1", "Medal_1" and "Medal_1_Off".
			missions.levelTypes = new MissionLevelType[3];
			for (int i = 0; i < missions.levelTypes.Length; i++)
				missions.levelTypes[i] = new MissionLevelType { levelName = LevelName(i + 1), onSpriteName = "Medal_" + (i + 1), offSpriteName = "Medal_" + (i + 1) + "_Off" };

			// Levels: (target value, stages or days in a row, times needed, coins).
			missions.achievements = new[] {
				Mission("PopCount", MissionType.PopCount, Level(1, 5, 1, 1, 5), Level(2, 10, 1, 1, 10), Level(3, 15, 1, 1, 20)),
				Mission("ContPopCount", MissionType.ContPopCount, Level(1, 6, 2, 1, 10), Level(2, 6, 3, 1, 20), Level(3, 6, 5, 1, 40)),
				Mission("ClearBlue", MissionType.ClearTypedCell, Level(1, 0, 1, 1, 10), Level(2, 0, 1, 5, 30)),
				Mission("AllClears", MissionType.AllClears, Level(1, 0, 1, 1, 20), Level(2, 0, 1, 5, 50), Level(3, 0, 1, 20, 100)),
				Mission("GameScore", MissionType.GameScore, Level(1, 5000, 1, 1, 10), Level(2, 20000, 1, 1, 30), Level(3, 50000, 1, 1, 60)),
				Mission("StageScore", MissionType.StageScore, Level(1, 1000, 1, 1, 5), Level(2, 3000, 1, 1, 15), Level(3, 5000, 1, 1, 30)),
				Mission("WeatherScore", MissionType.WeatherScore, Level(1, 50, 1, 1, 5), Level(2, 100, 1, 1, 15), Level(3, 200, 1, 1, 30)),
				Mission("MissionClear", MissionType.MissionClear, Level(1, 0, 1, 1, 5), Level(2, 0, 1, 10, 20), Level(3, 0, 1, 50, 50)),
				Mission("ContMissionClear", MissionType.ContMissionClear, Level(1, 0, 2, 1, 10), Level(2, 0, 3, 1, 20), Level(3, 0, 5, 1, 40)),
				Mission("ContAllClears", MissionType.ContAllClears, Level(1, 0, 2, 1, 30), Level(2, 0, 3, 1, 60), Level(3, 0, 5, 1, 100)),
				Mission("ContStageScore", MissionType.ContStageScore, Level(1, 1000, 2, 1, 10), Level(2, 1000, 3, 1, 20), Level(3, 2000, 5, 1, 50)),
				Mission("ContWeatherScore", MissionType.ContWeatherScore, Level(1, 50, 2, 1, 10), Level(2, 50, 3, 1, 20)),
				Mission("AllClearPopCount", MissionType.AllClearPopCount, Level(1, 10, 1, 1, 20), Level(2, 20, 1, 1, 50)),
				Mission("ExactTargetScore", MissionType.ExactTargetScore, Level(1, 0, 1, 1, 50)),
				Mission("ExactScore", MissionType.ExactScore, Level(1, 10000, 1, 1, 100)),
				Mission("PlayGame", MissionType.PlayGame, Level(1, 0, 1, 1, 5), Level(2, 0, 1, 7, 20), Level(3, 0, 1, 30, 50)),
				Mission("ContPlayGame", MissionType.ContPlayGame, Level(1, 0, 2, 1, 10), Level(2, 0, 5, 1, 30), Level(3, 0, 10, 1, 60)),
			};
		}

		/// <summary>
		/// MissionLevelType and MissionLevel both take their name from here, so levelTypes[1] and a
		/// Level(2, ...) share the key "Achievement_Level_2".
		/// </summary>
		static string LevelName(int level)
		{
			return "Achievement_Level_" + level;
		}

		/// <summary>
		/// The name "PopCount" yields the keys "Achievement_PopCount" and
		/// "Achievement_PopCount_Desc". Every mission built here is scoped as an achievement.
		/// </summary>
		static MissionData Mission(string name, MissionType type, params MissionLevel[] levels)
		{
			MissionData mission = new MissionData { missionName = "Achievement_" + name, missionDesc = "Achievement_" + name + "_Desc", missionType = type };
			mission.missionScope = MissionScope.Achievement;
			// Levels are appended in argument order, so the first Level passed becomes the first
			// entry of missionLevels. A mission may have one, two or three levels.
			mission.missionLevels.AddRange(levels);
			// Only ClearTypedCell missions set cellSubType. Every other type leaves the field as
			// MissionData has it.
			if (type == MissionType.ClearTypedCell)
				mission.cellSubType = 1;
			return mission;
		}

		/// <summary>
		/// The reward is always the item "Coin", with the coins argument as its value. For example,
		/// Level(3, 0, 1, 20, 100) gives "Achievement_Level_3", target value 0, one in a row, 20
		/// times and 100 coins.
		/// </summary>
		static MissionLevel Level(int level, float value, int contCount, int count, int coins)
		{
			MissionLevel missionLevel = new MissionLevel { levelName = LevelName(level), targetValue = value, targetContCount = contCount, targetCount = count };
			missionLevel.reward = new MissionReward { rewardType = MissionRewardType.Item, rewardGuid = "Coin", rewardValue = coins };
			return missionLevel;
		}
	}

	public static partial class Scenes
	{
		/// <summary>The alert template that GameFXManager copies for each achievement reached.</summary>
		static UIAchievementAlert AchievementAlert(GameObject parent)
		{
			// The alert hangs under the given parent, which GamePlay passes as the HUD.
			GameObject go = Build.Child(parent, "Achievement Alert");
			UIAchievementAlert alert = go.AddComponent<UIAchievementAlert>();
			// The name label starts with empty text, and the medal sprite is given no sprite name
			// here.
			alert.labelName = Build.Label(go, "Achievement", string.Empty);
			alert.spriteLevel = Build.Add<UISprite>(go, "Medal");
			// GameFXManager keeps it for its show and hide times, three seconds in all: it grows for
			// half a second, then stays.
			iTweenDebut debut = go.AddComponent<iTweenDebut>();
			debut.showDuration = 0.5f;
			debut.hideDuration = 2.5f;
			// The template stays inactive, so it is never visible in the scene itself.
			go.SetActive(false);
			return alert;
		}
	}

	public static partial class Dialogs
	{
		/// <summary>
		/// The achievement screen: a dialog holding the list, whose row template opens and closes
		/// on a click and holds the level row template with its states and receive button.
		/// </summary>
		public static UIDialogBase Achievements()
		{
			// Dialog adds the panel, the UICamera and the close button.
			UIDialogBase dialog = Dialog<UIDialogBase>("Dialog Achievements");
			UIAchievements list = Build.Add<UIAchievements>(dialog.gameObject, "List");

			// The button gets no target (null, null) because the UIAchievement it must call does
			// not exist yet. The click is wired two lines below, once that component is added.
			UIButton rowButton = Build.Button(list.gameObject, "Achievement", null, null);
			UIAchievement row = rowButton.gameObject.AddComponent<UIAchievement>();
			// ToggleOpen is named by a string, so it must match a method on UIAchievement. A
			// rename would not be caught when compiling.
			rowButton.onClick.Add(new EventDelegate(row, "ToggleOpen"));
			// The row built below is a template held by the list, not a visible row.
			list.achievement = row;
			// go now points at the row, so the labels and sprites below become the row's children.
			GameObject go = row.gameObject;
			row.labelName = Build.Label(go, "Name", string.Empty);
			row.labelDesc = Build.Label(go, "Description", string.Empty);
			row.objectReceivable = Build.Child(go, "Rewards");
			row.labelReceivable = Build.Label(row.objectReceivable, "Rewards To Receive", string.Empty);
			row.spriteFrame = Build.Add<UISprite>(go, "Frame");

			// The level template is a child of the row template, so every copy of a row carries
			// its own level template.
			row.achievementLevel = Build.Add<UIAchievementLevel>(go, "Level");
			UIAchievementLevel level = row.achievementLevel;
			// Moving it 60 units down sets the level row below the row's own name and description.
			level.transform.localPosition = new Vector3(0f, -60f, 0f);
			// go is reassigned here, so everything from this point on hangs under the level row,
			// not the achievement row.
			go = level.gameObject;
			level.labelName = Build.Label(go, "Level Name", string.Empty);
			level.labelValue = Build.Label(go, "Goal", string.Empty);
			// Each state is an array holding one object, and each label carries fixed English text
			// rather than a localisation key.
			level.accomplished = new[] { Build.Label(go, "Accomplished", "Accomplished").gameObject };
			level.unaccomplished = new[] { Build.Label(go, "Not Accomplished", "Not yet").gameObject };
			level.justAccomplished = new[] { Build.Label(go, "New", "New!").gameObject };
			level.received = new[] { Build.Label(go, "Received", "Received").gameObject };
			level.receivable = new[] { Build.Label(go, "Receivable", "Reward waiting").gameObject };
			level.rewardItem = Build.Child(go, "Reward");
			level.spriteItem = Build.Add<UISprite>(level.rewardItem, "Icon");
			level.labelReward = Build.Label(level.rewardItem, "Coins", string.Empty);
			// This button calls OnReceiveReward on the level by name; only its label is added
			// afterwards.
			UIButton receive = Build.Button(go, "Receive", level, "OnReceiveReward");
			Build.Label(receive.gameObject, "Label", "Receive");
			level.receive = receive.gameObject;
			level.spriteLevelOn = Build.Add<UISprite>(go, "Medal");
			level.spriteLevelOff = Build.Add<UISprite>(go, "Medal Off");
			level.spriteFrame = Build.Add<UISprite>(go, "Frame");
			return dialog;
		}

		/// <summary>The statistics dialog: one label per statistic.</summary>
		public static UIDialogBase Statistics()
		{
			// All twelve labels start empty and sit directly under the dialog object.
			UIDlgStatistics dialog = Dialog<UIDlgStatistics>("Dialog Statistics");
			GameObject go = dialog.gameObject;
			dialog.playedGame = Build.Label(go, "Played Games", string.Empty);
			dialog.playedStage = Build.Label(go, "Played Stages", string.Empty);
			dialog.maxScore = Build.Label(go, "Best Score", string.Empty);
			dialog.maxStageScore = Build.Label(go, "Best Stage Score", string.Empty);
			dialog.maxPops = Build.Label(go, "Best Pop", string.Empty);
			dialog.maxWeatherScore = Build.Label(go, "Best Weather Score", string.Empty);
			dialog.allClears = Build.Label(go, "All Clears", string.Empty);
			dialog.maxAllClears = Build.Label(go, "All Clears In A Row", string.Empty);
			dialog.averageScore = Build.Label(go, "Average Score", string.Empty);
			dialog.averageStageScore = Build.Label(go, "Average Stage Score", string.Empty);
			dialog.averageRests = Build.Label(go, "Average Stars Left", string.Empty);
			dialog.averageAllClears = Build.Label(go, "Average All Clears", string.Empty);
			return dialog;
		}
	}
}
