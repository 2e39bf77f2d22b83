/*
 * Builds the play scene in code. Stage logic wraps the game logic, with the score factors on the
 * same object, and the HUD labels are bound through Bind. That binding makes their text come from
 * DataManager updates on the stage and factors. The score label's transform is shared as the
 * target of the score pop-ups, the weather tokens and the weather points. The board is a 10 by 10
 * grid built from a cell template, and GameFXManager gets templates that are all left inactive.
 * The tutorial and play controls are built last, once the game and grid exist.
 */
using NorneFen;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>
		/// The play scene: the stage logic with the game logic as its PlayGame sub-logic, the 10 x 10
		/// board with its cell template, the HUD bound to the stage, target and score, the effects
		/// manager, and the options button.
		/// </summary>
		static void GamePlay()
		{
			GameObject ui = Build.UIRoot("UI Root");

			// Game, Stage and FX are created with no parent, outside the UI root.
			GameObject gameObject = Build.Child(null, "Game");
			PSAFactors factors = gameObject.AddComponent<PSAFactors>();
			PSALogic game = gameObject.AddComponent<PSALogic>();
			// The factors hold the target and score that the HUD binds to below.
			game.gameFactors = factors;
			game.gameSerializer = gameObject.AddComponent<PSASerializer>();
			game.audioSelect = Build.Clip("Select");
			game.audioNoSelect = Build.Clip("No Select");
			game.audioUndo = Build.Clip("Undo");
			game.audioStage = Build.Clip("Stage");
			game.audioScore = Build.Clip("Score");
			game.audioMission = Build.Clip("Mission");
			game.audioCellIntro = Build.Clip("Cell Intro");
			game.audioGameOver = new[] { Build.Clip("Game Over") };
			game.bgmClips = new[] { Build.Clip("BGM 1"), Build.Clip("BGM 2") };
			StageLogic stage = Build.Add<StageLogic>(null, "Stage");
			// The stage holds the game logic as its sub-logic.
			stage.gameLogic = game;

			// The HUD.
			GameObject hud = Build.Child(ui, "HUD");
			// Bind returns the label, so the tag "levelNum" is set on the stage label itself.
			Bind(Build.Label(hud, "Stage", string.Empty), stage, "stage").gameObject.tag = "levelNum";
			Bind(Build.Label(hud, "Target", string.Empty), factors, "targetScore");
			// The score label is kept, because its transform is the fly-to target of every pop-up
			// and token below.
			UILabel score = Bind(Build.Label(hud, "Score", string.Empty), factors, "score");
			game.objectScore = score.gameObject;
			Build.Button(hud, "Options", game, "OnOpenOption");
			ItemBar(hud);
			game.labelSelection = Build.Label(hud, "Selection", string.Empty);
			game.labelSelection.gameObject.AddComponent<iTweenDebut>();
			game.objectBonus = Build.Child(hud, "Bonus");
			game.labelBonus = Build.Label(game.objectBonus, "Bonus Score", string.Empty);

			UIMissionItem mission = Build.Add<UIMissionItem>(hud, "Mission");
			mission.spriteCell = Build.Add<UISprite>(mission.gameObject, "Mission Colour");
			mission.labelMission = Build.Label(mission.gameObject, "Target Pops", string.Empty);
			mission.labelScore = Build.Label(mission.gameObject, "Mission Score", string.Empty);
			mission.gameObject.tag = "Mission";
			game.missionItem = mission;
			game.objectMission = new[] { mission.gameObject };

			GameObject letters = Build.Child(hud, "Letters");
			// There is one sprite slot per entry of game.letters. The slot is named by the letter
			// and its index, so a first letter 'P' gives "Letter P0"; the index keeps names
			// distinct when letters repeat.
			game.spriteLettersOpened = new UISprite[game.letters.Length];
			for (int i = 0; i < game.letters.Length; i++)
			{
				game.spriteLettersOpened[i] = Build.Add<UISprite>(letters, "Letter " + game.letters[i] + i);
				// A lit slot shows its letter.
				Build.Label(game.spriteLettersOpened[i].gameObject, game.spriteLettersOpened[i].name, game.letters[i].ToString());
			}

			// Score pop-ups fly to the score label; the master shows a pop's total.
			GameCellScore master = ScorePopup(hud, "Pop Total", score.transform);
			// The master is a separate pop-up; popScoreFX reaches it through masterScore.
			master.isMaster = true;
			game.popScoreFX = ScorePopup(hud, "Pop Score", score.transform);
			game.popScoreFX.masterScore = master;

			// The level-info template uses the same two bindings as the HUD.
			game.levelInfoDialog = LevelInfo(hud, stage, factors);

			// The board: a background that clears the selection, the grid and its cell template.
			GameObject board = Build.Child(ui, "Board");
			// The collider lets the background take clicks that miss every cell.
			board.AddComponent<BoxCollider>();
			board.AddComponent<PSABackground>();
			PSAGrid grid = Build.Add<PSAGrid>(board, "Grid");
			// The grid has 100 cells, each slot 64 by 64 units.
			grid.rows = 10;
			grid.columns = 10;
			grid.itemSize = new Vector2(64f, 64f);
			// The cell template sits under "Cells" on the board, not under the grid.
			grid.itemTemplate = Cell(Build.Child(board, "Cells"));
			((NorneFen.GGame.GameLogic)game).gameGrid = grid;

			GameFXManager fx = Build.Add<GameFXManager>(null, "FX");
			fx.fxPanelCell = Build.Add<UIPanel>(ui, "FX Panel");
			fx.scoreTemplate = ScorePopup(hud, "Bonus Popup", score.transform);
			// Both banners start hidden.
			fx.objectStageClear = Build.Label(hud, "Stage Clear", "Stage Clear").gameObject;
			fx.objectStageClear.SetActive(false);
			fx.objectAllClear = Build.Label(hud, "All Clear", "All Clear").gameObject;
			fx.objectAllClear.SetActive(false);
			fx.achievementAlert = AchievementAlert(hud);
			// Weather tokens fly from the stars the weather hits to the score, with their "+N" points.
			fx.rainToken = WeatherToken(hud, "Raindrop", score.transform);
			fx.snowToken = WeatherToken(hud, "Snowflake", score.transform);
			UILabel weatherScore = Build.Label(hud, "Weather Points", string.Empty);
			// The weather points template is a label with UIWeatherScore, flying to the score like
			// the tokens.
			fx.weatherScoreTemplate = weatherScore.gameObject.AddComponent<UIWeatherScore>();
			fx.weatherScoreTemplate.labelScore = weatherScore;
			fx.weatherScoreTemplate.target = score.transform;
			weatherScore.gameObject.SetActive(false);

			Tutorial(ui, game);
			// The template is built by Cell as a PSACell, so the as-cast yields that cell.
			PlayControls(hud, game, factors, grid.itemTemplate as PSACell);
		}

		/// <summary>A label showing a data container's member.</summary>
		static UILabel Bind(UILabel label, DataContainer container, string dataName)
		{
			// UIDisplayData keeps the label, the container and the member name. The container's
			// members reach the label through it.
			UIDisplayData display = label.gameObject.AddComponent<UIDisplayData>();
			display.labelData = label;
			display.dataContainer = container;
			display.dataName = dataName;
			return label;
		}

		static GameCellScore ScorePopup(GameObject parent, string name, Transform target)
		{
			UILabel label = Build.Label(parent, name, string.Empty);
			GameCellScore popup = label.gameObject.AddComponent<GameCellScore>();
			popup.labelScore = label;
			popup.targetTransform = target;
			// Every pop-up starts inactive, since each one serves as a template.
			label.gameObject.SetActive(false);
			return popup;
		}

		static PSAWeather WeatherToken(GameObject parent, string name, Transform target)
		{
			PSAWeather token = Build.Add<PSAWeather>(parent, name);
			token.targetTransform = target;
			token.gameObject.SetActive(false);
			return token;
		}

		/// <summary>The level-info dialog template: the stage and its target.</summary>
		static UIDlgLevelInfo LevelInfo(GameObject parent, StageLogic stage, PSAFactors factors)
		{
			GameObject go = Build.Child(parent, "Level Info");
			UIDlgLevelInfo dialog = go.AddComponent<UIDlgLevelInfo>();
			// These are the same members the HUD shows: the stage and the target score.
			Bind(Build.Label(go, "Level", string.Empty), stage, "stage");
			Bind(Build.Label(go, "Goal", string.Empty), factors, "targetScore");
			go.SetActive(false);
			return dialog;
		}

		/// <summary>The cell template: its sprite, text, selection mark, weather sprite and letter.</summary>
		static PSACell Cell(GameObject parent)
		{
			// The cell template gets a collider for clicks and the tag "gamecell".
			GameObject go = Build.Child(parent, "Cell");
			go.AddComponent<BoxCollider>();
			go.tag = "gamecell";
			PSACell cell = go.AddComponent<PSACell>();
			cell.audioLanding = Build.Clip("Landing");
			cell.audioPop = Build.Clip("Pop");
			cell.audioBonus = Build.Clip("Bonus");
			cell.cellSprite = Build.Add<UISprite>(go, "Sprite (Cell)");
			cell.labelText = Build.Label(go, "Text", string.Empty);
			cell.objectSelection = Build.Child(go, "Selection");
			cell.objectSelection.tag = "Selection";
			cell.weatherSprite = Build.Add<UISprite>(go, "Weather");
			cell.letter = Build.Add<PSACellLetter>(go, "Letter");
			// The letter's UILabel is added to the PSACellLetter's own object, not a child.
			cell.letter.labelLetter = cell.letter.gameObject.AddComponent<UILabel>();
			cell.letter.gameObject.tag = "Letter";
			// The template stays inactive; the grid's itemTemplate holds it.
			go.SetActive(false);
			return cell;
		}
	}
}
