/*
 * Builds single UI and game components by hand inside a running game and checks what they display.
 * Each test makes an inactive parent with Run.Off, then adds components through the Build helpers
 * and sets their fields. Activating the parent last means the components wake with those fields
 * already set. Display wires a UIDisplayData to a data container, a data name and a display type.
 * A short run.Do wait lets updates run before the state is read.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorneFen;
using NorneFen.SNS;
using NorneFen.UI;
using PopStarArcade;
using Play;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Controls no scene of the game holds, each built as a scene would hold it: its objects made
	/// inactive, its fields set, then woken.
	/// </summary>
	public class PartsTests
	{
		static UIDisplayData Display(GameObject go, DataContainer container, string dataName, UIDisplayData.DisplayType type)
		{
			// The caller keeps the returned component to set extra fields such as sliderRange.
			UIDisplayData display = go.AddComponent<UIDisplayData>();
			display.dataContainer = container;
			display.dataName = dataName;
			display.displayType = type;
			return display;
		}

		[Fact]
		public void DisplayDataFormatsNumbersAndDrivesBarsGaugesPagesSpritesAndToggles()
		{
			using (var run = new Run()) {
				PSAFactors factors = new GameObject("Factors").AddComponent<PSAFactors>();
				// The UI stays inactive until every display is wired, so none wakes with its
				// container unset.
				GameObject ui = Run.Off("UI");
				var labels = new Dictionary<UIDisplayData.DisplayType, UILabel>();
				// All five label types read targetScore, so the one value 3 gives five formats.
				foreach (var type in new[] { UIDisplayData.DisplayType.Ordinal, UIDisplayData.DisplayType.NumericWithSign, UIDisplayData.DisplayType.DistanceWithUnit, UIDisplayData.DisplayType.Speed, UIDisplayData.DisplayType.Par })
					Display((labels[type] = Build.Label(ui, type.ToString(), string.Empty)).gameObject, factors, "targetScore", type);
				UIProgressBar bar = Build.Add<UIProgressBar>(ui, "Bar");
				// With the range 0 to 4, the value 3 puts the bar at 3 / 4 = 0.75.
				Display(bar.gameObject, factors, "targetScore", UIDisplayData.DisplayType.Normal).sliderRange = new Vector2(0f, 4f);
				UISpriteGauge gauge = Build.Add<UISpriteGauge>(ui, "Gauge");
				gauge.sprites = Enumerable.Range(0, 4).Select(i => Build.Add<UISprite>(gauge.gameObject, "Pip " + i)).ToArray();
				gauge.fullName = "Pip_Full";
				// Four pips over the range 0 to 4 means the value 3 fills three pips with
				// Pip_Full. The fourth is left blank and black.
				Display(gauge.gameObject, factors, "targetScore", UIDisplayData.DisplayType.Normal).sliderRange = new Vector2(0f, 4f);
				UISpritePages pages = Build.Add<UISpritePages>(ui, "Pages");
				pages.pages = Enumerable.Range(0, 4).Select(i => Build.Child(pages.gameObject, "Page " + i)).ToArray();
				// No range is set for the pages, and for the value 3 only the fourth page, index
				// 3, is active.
				Display(pages.gameObject, factors, "targetScore", UIDisplayData.DisplayType.Normal);
				UIToggle goal = Build.Add<UIToggle>(ui, "Goal");
				Display(goal.gameObject, factors, "scoreGoaled", UIDisplayData.DisplayType.Normal);
				UISprite icon = Build.Add<UISprite>(ui, "Icon");
				// The icon's sprite name comes from the heart item's shopIconName.
				Display(icon.gameObject, PopStarArcade.ItemManager.instance.heart, "shopIconName", UIDisplayData.DisplayType.SpriteName);
				ui.SetActive(true);
				factors.targetScore = 3;
				run.Do("wait 1");

				Assert.Equal(new[] { "3rd", "+3", "3 m", "3m/s", "Par3" }, labels.Values.Select(l => l.text));
				Assert.Equal(0.75f, bar.value);
				Assert.Equal(new[] { "Pip_Full", "Pip_Full", "Pip_Full", string.Empty }, gauge.sprites.Select(s => s.spriteName));
				Assert.Equal(Color.black, gauge.sprites[3].color);
				Assert.Equal(new[] { false, false, false, true }, pages.pages.Select(p => p.activeSelf));
				Assert.Equal("Icon_Heart", icon.spriteName);
				// With targetScore at 3, adding 3 points reaches the goal, and the toggle follows
				// scoreGoaled.
				factors.AddScore(3, PSAScoreType.Pop);
				Assert.True(goal.value);

				// isYard is static and switches the distance unit. UpdateData pushes targetScore
				// to the displays again, so the label shows yards.
				UIDisplayData.isYard = true;
				factors.UpdateData("targetScore");
				Assert.Equal("3 yd", labels[UIDisplayData.DisplayType.DistanceWithUnit].text);
			}
		}

		[Fact]
		public void GaugeFillsShowsRoundedUpAndDrainsToZero()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Timer");
				UIGauge gauge = go.AddComponent<UIGauge>();
				gauge.sprite = Build.Add<UISprite>(go, "Fill");
				gauge.label = Build.Label(go, "Seconds", string.Empty);
				// With labelCeilToInt the label rounds up: 2.2 shows 3, and after one second at -1
				// per second, 1.2 shows 2.
				gauge.labelCeilToInt = true;
				gauge.maxValue = 10f;
				gauge.deltaPerSecond = -1f;
				go.SetActive(true);
				gauge.value = 2.2f;
				// fillAmount is the value over maxValue, 2.2 / 10 = 0.22, compared to 3 decimals.
				Assert.Equal(0.22f, gauge.sprite.fillAmount, 3);
				Assert.Equal("3", gauge.label.text);
				run.Do("wait 1");
				Assert.Equal("2", gauge.label.text);
				// Two more seconds would reach -0.8, but the value stops at 0.
				run.Do("wait 2");
				Assert.Equal(0f, gauge.value);
				Assert.Equal("0", gauge.label.text);
			}
		}

		[Fact]
		public void SliderSnapsToItsStepsAndShowsTheValue()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Volume");
				UISlider slider = go.AddComponent<UISlider>();
				UISliderController controller = go.AddComponent<UISliderController>();
				controller.valueRange = new Vector2(0f, 100f);
				// Five steps over 0 to 100 give 0, 25, 50, 75 and 100. The slider value 0.6 is
				// nearest the step 0.5, so the controller shows 50.
				controller.numberOfSteps = 5;
				controller.labelValue = Build.Label(go, "Value", string.Empty);
				go.SetActive(true);
				slider.value = 0.6f;
				Assert.Equal(50f, controller.value);
				Assert.Equal("50", controller.labelValue.text);
			}
		}

		[Fact]
		public void PushButtonFlipsItsStateAndColourOnEachClick()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Push");
				UISprite sprite = go.AddComponent<UISprite>();
				go.AddComponent<BoxCollider>();
				UIPushButton button = go.AddComponent<UIPushButton>();
				button.pushColor = Color.red;
				go.SetActive(true);
				// Each click flips isPushed. The sprite takes pushColor when pushed and white
				// otherwise.
				UICamera.Click(go);
				run.Do("wait 1");
				Assert.True(button.isPushed);
				Assert.Equal(Color.red, sprite.color);
				UICamera.Click(go);
				run.Do("wait 1");
				Assert.False(button.isPushed);
				Assert.Equal(Color.white, sprite.color);
			}
		}

		[Fact]
		public void ClockShowsTheTimeAndADevelopmentClockHidesInARelease()
		{
			using (var run = new Run()) {
				GameObject ui = Run.Off("UI");
				UIClock clock = Build.Add<UIClock>(ui, "Clock");
				clock.labelClock = Build.Label(clock.gameObject, "Time", string.Empty);
				// displayFormat is a .NET date format string, so the label must equal Clock.Now
				// formatted the same way.
				clock.displayFormat = "yyyy-MM-dd";
				// A clock marked onlyDevelopment is removed in this run, so Find returns null for
				// it.
				Build.Add<UIClock>(ui, "Debug Clock").onlyDevelopment = true;
				ui.SetActive(true);
				run.Do("wait 0.1");
				Assert.Equal(Clock.Now.ToString("yyyy-MM-dd"), clock.labelClock.text);
				Assert.Null(Game.Find("Debug Clock"));
			}
		}

		[Fact]
		public void FramesPerSecondShowsTheRateOnlyWhereAReleaseAllowsIt()
		{
			using (var run = new Run()) {
				GameObject ui = Run.Off("UI");
				UILabel fps = Build.Label(ui, "FPS", string.Empty);
				// showReleaseBuild keeps this counter, while the one added without it is removed.
				fps.gameObject.AddComponent<UIFramesPerSecond>().showReleaseBuild = true;
				Build.Label(ui, "Debug FPS", string.Empty).gameObject.AddComponent<UIFramesPerSecond>();
				ui.SetActive(true);
				run.Do("wait 1");
				Assert.Equal("30", fps.text);
				Assert.Null(Game.Find("Debug FPS"));
			}
		}

		[Fact]
		public void PerfTimerCountsTheDropSimulationOfAStage()
		{
			using (var run = new Run()) {
				// Reset empties the collected timings, so Single demands that this stage recorded
				// exactly one item.
				NorneFen.Util.PerfTimer.Reset();
				run.Do("wait 8", "click Play", "wait 6");
				NorneFen.Util.PerfTimer.Item item = NorneFen.Util.PerfTimer.GetItems().Single();
				Assert.Equal("GameActionPop - SimulationMovement(1)", item.tag + " - " + item.name + "(" + item.count + ")");
			}
		}

		[Fact]
		public void RandomTransformMakesItsClonesJumpAroundWhileTheOriginalStays()
		{
			using (var run = new Run()) {
				GameObject go = Run.Off("Star");
				RandomTransform random = go.AddComponent<RandomTransform>();
				// Three clones plus the original make four RandomTransforms.
				random.cloneCount = 3;
				go.SetActive(true);
				run.Do("wait 0.1");
				RandomTransform[] all = Object.FindObjectsOfType<RandomTransform>();
				Assert.Equal(4, all.Length);
				Assert.Equal(Vector3.zero, go.transform.localPosition);
				// Each clone gets a nonzero position with x between -100 and 100 and a scale x
				// between 0.1 and 10, while the original stays at zero.
				Assert.All(all.Where(r => r != random), r => {
					Assert.InRange(r.transform.localPosition.x, -100f, 100f);
					Assert.InRange(r.transform.localScale.x, 0.1f, 10f);
					Assert.NotEqual(Vector3.zero, r.transform.localPosition);
				});
			}
		}

		[Fact]
		public void AdminToolTurnsTheSelectionToLettersSwapsTheWeatherAndSetsTheStage()
		{
			using (var run = new Run()) {
				Tests.Board.SkipTutorial();
				run.Do("wait 8", "click Play", "wait 6");
				GameObject panel = Build.Child(Game.Find("UI Root"), "Admin");
				AdminTool admin = panel.AddComponent<AdminTool>();
				Build.Button(panel, "To Letters", admin, "SelectedToLetter");
				Build.Button(panel, "Swap Weather", admin, "ChangeWeather");
				PSAGrid grid = Object.FindObjectOfType<PSAGrid>();
				// The board must hold exactly one weather cell. Its weather before the swap is
				// kept to check that Rain and Snow trade places.
				PSACellInfo weather = grid.dataArray.Cast<PSACellInfo>().Single(c => c.cellType == GameCellType.Weather);
				WeatherEffect before = weather.weather;
				// tap 0 0 selects the cell at 0,0. The cell at 2,1 also turns to a letter, so the
				// selection covers more than the tapped cell.
				run.Do("tap 0 0", "click To Letters", "click Swap Weather");
				Assert.Equal(GameCellType.Letter, grid.GetCellInfo(0, 0).cellType);
				Assert.Equal(GameCellType.Letter, grid.GetCellInfo(2, 1).cellType);
				Assert.Equal(before == WeatherEffect.Rain ? WeatherEffect.Snow : WeatherEffect.Rain, weather.weather);
				admin.ChangeStage(7);
				Assert.Contains("label Stage: 7", run.Do("show"));
			}
		}

		[Fact]
		public void FileListBrowsesFoldersPicksAFileAndFallsBackFromABadPath()
		{
			string root = Run.NewData();
			// The folder holds one subfolder, two .txt files and one .log file, and the *.txt
			// pattern leaves c.log out.
			Directory.CreateDirectory(Path.Combine(root, "saves"));
			foreach (string name in new[] { "b.txt", "a.txt", "c.log" })
				File.WriteAllText(Path.Combine(root, name), name);
			using (var run = new Run()) {
				GameObject ui = Run.Off("Files");
				UIFileList list = ui.AddComponent<UIFileList>();
				list.labelPath = Build.Label(ui, "Path", string.Empty);
				list.searchPatterns.Add("*.txt");
				GameObject item = Build.Child(Build.Child(ui, "Items"), "Item");
				item.AddComponent<BoxCollider>();
				UIFileItem template = item.AddComponent<UIFileItem>();
				template.labelName = Build.Label(item, "Name", string.Empty);
				template.objectSelected = Build.Child(item, "Selected");
				list.itemTemplate = template;
				list.path = root;
				ui.SetActive(true);
				string shown = run.Do("wait 0.1", "show");
				Assert.Contains("label Path: " + root.Replace("\\", "/"), shown);
				// The list shows the parent entry, then folders, then files sorted by name, each
				// on its own line of show.
				Assert.Contains("label Name: .. / label Name: saves/ / label Name: a.txt / label Name: b.txt".Replace(" / ", "\n  "), shown);

				FileInfo picked = null;
				list.onSelectFile.Add(f => picked = f);
				// Item(2,0) is the third entry, a.txt. Item(1,0) is the saves folder, and clicking
				// a folder enters it.
				run.Do("click Item(2,0)");
				Assert.Equal("a.txt", picked.Name);
				Assert.True(Game.Find("Item(2,0)/Selected"));
				run.Do("click Item(1,0)");
				Assert.Equal(Path.Combine(root, "saves"), list.currentDirectory.FullName);

				// A missing path falls back to the current directory and logs an error containing
				// not valid path.
				list.path = Path.Combine(root, "missing");
				Assert.Equal(Directory.GetCurrentDirectory(), list.currentDirectory.FullName);
				Assert.Contains(EngineHost.errors, e => e.Contains("not valid path"));
			}
		}

		[Fact]
		public void SnsUserShowsItsNameAndPictureAndHidesWithoutAUser()
		{
			using (var run = new Run()) {
				run.Do("wait 8");
				// Only the texture's name is checked, and it carries the picture url.
				SNSUser friend = SNSManager.instance.AddFriend(new Dictionary<string, object> { { "id", "f1" }, { "name", "Ann" }, { "picture", "http://127.0.0.1:9/ann.png" } }, true);
				GameObject go = Run.Off("Friend");
				UISNSUser user = go.AddComponent<UISNSUser>();
				user.label = Build.Label(go, "Name", string.Empty);
				user.texture = Build.Add<UITexture>(go, "Picture");
				go.SetActive(true);
				user.friend = friend;
				run.Do("wait 0.1");
				Assert.Equal("Ann", user.label.text);
				Assert.Equal("http://127.0.0.1:9/ann.png", user.texture.mainTexture.name);
				// Clearing the friend hides the whole object.
				user.friend = null;
				Assert.False(go.activeSelf);
			}
		}

		[Fact]
		public void SnsUserContainerCountsItsUsersAndUnfoldsThemOnAClick()
		{
			using (var run = new Run()) {
				run.Do("wait 8");
				foreach (string id in new[] { "f1", "f2" })
					SNSManager.instance.AddFriend(new Dictionary<string, object> { { "id", id }, { "name", id }, { "picture", "http://127.0.0.1:9/" + id } }, true);
				GameObject go = Run.Off("Friends");
				go.AddComponent<BoxCollider>();
				UISNSUserContainer container = go.AddComponent<UISNSUserContainer>();
				container.labelContainer = Build.Child(go, "Count");
				container.label = Build.Label(container.labelContainer, "Label", string.Empty);
				// The template starts inactive, and the users shown are made from it.
				container.template = Build.Add<UISNSUser>(go, "User");
				container.template.label = Build.Label(container.template.gameObject, "Name", string.Empty);
				container.template.gameObject.AddComponent<UISprite>();
				container.template.gameObject.SetActive(false);
				go.SetActive(true);
				// f1 is added twice but counted once, so the label shows +2.
				foreach (string id in new[] { "f1", "f2", "f1" })
					container.AddUser(id);
				Assert.Contains("label Label: +2", run.Do("show"));

				run.Do("click Friends");
				UISNSUser[] users = go.GetComponentsInChildren<UISNSUser>().Where(u => u != container).ToArray();
				Assert.Equal(new[] { "f1", "f2" }, users.Select(u => u.label.text));
				// Unfolded, the two users sit at x -100 and 100, the collider grows to 6 on each
				// axis, and the count is hidden.
				Assert.Equal(new[] { new Vector3(-100f, 0f, 0f), new Vector3(100f, 0f, 0f) }, users.Select(u => u.transform.localPosition));
				Assert.Equal(new Vector3(6f, 6f, 6f), go.GetComponent<BoxCollider>().size);
				Assert.False(container.labelContainer.activeSelf);

				run.Do("click Friends");
				Assert.All(users, u => Assert.False(u.gameObject.activeSelf));
				Assert.True(container.labelContainer.activeSelf);
				Assert.Equal(Vector3.zero, go.transform.localPosition);

				// opened again while it still folds, it keeps its new users open.
				run.Do("click Friends");
				// The first click starts unfolding. Two more clicks 0.1 seconds apart fold it and
				// open it again before the fold ends. The final state must be open, with two
				// users, the count hidden and z at -2.
				UICamera.Click(go);
				EngineHost.Run(0.1f);
				UICamera.Click(go);
				run.Do("wait 1");
				Assert.Equal(2, go.GetComponentsInChildren<UISNSUser>().Count(u => u != container));
				Assert.False(container.labelContainer.activeSelf);
				Assert.Equal(new Vector3(0f, 0f, -2f), go.transform.localPosition);
			}
		}
	}
}
