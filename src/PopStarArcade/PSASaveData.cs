using UnityEngine;
using System.Collections.Generic;

using NorneFen;
using MiniJSON;

namespace PopStarArcade
{
	/// <summary>
	/// The saved game the Save item keeps after a stage: the stage logic's "Play" data (the stage)
	/// and the score. Loading it continues the game from the stage after the saved one.
	/// </summary>
	public class PSASaveData : MonoBehaviour
	{
		public const string		KEY_SaveData		= "PSASaveData";

		public void SaveData()
		{
			Dictionary<string, string> play = new Dictionary<string, string>();
			DataSerializer.SerializeToDict(StageLogic.instance, play, "Play", false);

			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("Play",		DataSerializer.DictToString(play));
			dictionary.Add("score",		PSALogic.instance.gameFactors.finalScore);

			DataStorageManager.instance.SaveString(KEY_SaveData, Json.Serialize(dictionary));
		}

		public void LoadData()
		{
			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_SaveData);

			if (!result.valid || string.IsNullOrEmpty(result.parsed))
			{
				return;
			}

			Dictionary<string, object> dictionary = Json.Deserialize(result.parsed) as Dictionary<string, object>;

			DataSerializer.SerializeFromString(StageLogic.instance, dictionary["Play"] as string, "Play", false);

			int score = 0;
			Util.ParseInt(dictionary, "score", ref score);
			PSALogic.instance.gameFactors.SetScore(score);
		}

		public bool HasSavedData()
		{
			DataStorageValue result = DataStorageManager.instance.LoadString(KEY_SaveData);

			return result.valid && !string.IsNullOrEmpty(result.parsed);
		}
	}
}
