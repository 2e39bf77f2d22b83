/*
 * Base type for actions that can be undone and saved as JSON. ToJson calls each action's
 * MakeJson(), which writes the actionType name first and then lets the subclass add its own
 * fields. FromJson reverses this through CreateFromJson, which reads actionType, builds the
 * matching subclass and lets it parse the remaining fields. ProcessUndo is the coroutine a
 * subclass uses to animate reverting itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorneFen.GGame;
using NorneFen.UI;
using NorneFen.FX;
using NorneFen.Util;
using MiniJSON;

namespace PopStarArcade
{
	/// <summary>
	/// Game action.
	/// </summary>
	public abstract class GameAction
	{
		public abstract GameActionType actionType { get; }
		
		public abstract IEnumerator ProcessUndo(AudioClip audioClip);

		public abstract void MakeJson(Dictionary<string, object> actionDict);

		public abstract bool ParseJson(Dictionary<string, object> actionDict);

		/// <summary>
		/// Fills the game actions from the json list.
		/// </summary>
		/// <param name="actionDicts">Action dicts.</param>
		/// <param name="gameActions">Game actions.</param>
		public static void FromJson(List<object> actionDicts, List<GameAction> gameActions)
		{
			gameActions.Clear();
			foreach (Dictionary<string, object> actionDict in actionDicts)
			{
				GameAction gameAction = GameAction.CreateFromJson(actionDict);
				// A single unreadable entry empties the whole list instead of keeping a partial
				// history.
				if (gameAction == null)
				{
					gameActions.Clear();
					return;
				}
				gameActions.Add(gameAction);
			}
		}

		/// <summary>
		/// Creates a game action from the specified actionDict.
		/// </summary>
		/// <param name="actionDict">Action dict.</param>
		public static GameAction CreateFromJson(Dictionary<string, object> actionDict)
		{
			GameActionType actionType = GameActionType.Pop;
			// Returns null when actionType is missing or unparseable, when it names a type with no
			// case below (only Pop has one), or when the subclass's ParseJson fails.
			if (!Util.ParseEnum<GameActionType>(actionDict, "actionType", ref actionType))
			{
				return null;
			}

			GameAction gameAction = null;
			switch (actionType)
			{
			case GameActionType.Pop:
				gameAction = new GameActionPop();
				break;
			}
			if (gameAction == null || !gameAction.ParseJson(actionDict))
			{
				return null;
			}
			return gameAction;
		}

		public static List<object> ToJson(List<GameAction> gameActions)
		{
			List<object> actionDicts = new List<object>();
			foreach (GameAction gameAction in gameActions)
			{
				actionDicts.Add(gameAction.MakeJson());
			}
			return actionDicts;
		}

		public Dictionary<string, object> MakeJson()
		{
			Dictionary<string, object> actionDict = new Dictionary<string, object>();
			// actionType goes in before the subclass fields because it is the key CreateFromJson
			// reads to pick the subclass.
			actionDict.Add("actionType", actionType.ToString());
			MakeJson(actionDict);
			return actionDict;
		}
	}
}
