/*
 * Checks the framework the game runs on: the built program as a process, string storage with its
 * JSON envelope, and storage requests answered through the network manager. It also covers
 * data-bound toggles, name-based status logic, timers in simulated time, quality-level particle
 * options and the field serializer. Tests that must survive a restart create a Run outside using,
 * then continue in the Run that Restart returns, so a fresh game reads the saved state back. The
 * rest work inside one Run and move time with run.Do("wait …"). Walker and Tuning only give
 * LogicStatusBase and DataSerializer something to drive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using MiniJSON;
using NorneFen;
using NorneFen.Logic;
using NorneFen.Network;
using PopStarArcade;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class FrameworkTests
	{
		[Fact]
		public void TheProgramStartsShowsAndQuits()
		{
			string dir = AppContext.BaseDirectory;
			// The program runs as its own dotnet process on a new data directory and reads its
			// commands from standard input.
			var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(dir, "Play.dll") + "\" --data \"" + Run.NewData() + "\"") {
				RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
			};
			using (Process p = Process.Start(start)) {
				p.StandardInput.WriteLine("show");
				p.StandardInput.WriteLine("quit");
				// Output is read to the end before WaitForExit; waiting first can block if the
				// child fills the redirected output pipe.
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Assert.Equal(0, p.ExitCode);
				Assert.Contains("scene Intro", output);
				Assert.Contains("bye", output);
			}
		}

		[Fact]
		public void SavedStringsComeBackInTheirEnvelopeAcrossRuns()
		{
			var run = new Run();
			DataStorageManager.instance.SaveString("best", "1234");
			// The saved value sits in PlayerPrefs under the game's prefix, wrapped in a JSON
			// object whose keys come in this order, with the value under Data.
			var envelope = (Dictionary<string, object>)Json.Deserialize(PlayerPrefs.GetString("PopStarArcade/best"));
			Assert.Equal(new[] { "Time", "Access", "Encypt", "Data" }, envelope.Keys);
			Assert.Equal("1234", envelope["Data"]);
			// The restarted run is a fresh game, so LoadString must find the value in storage; the
			// text "1234" also parses as the number 1234.
			using (run = run.Restart()) {
				DataStorageValue value = DataStorageManager.instance.LoadString("best");
				Assert.True(value.valid);
				Assert.Equal("1234", value.parsed);
				Assert.Equal(1234d, value.number);

				// Text that is not JSON gives an invalid value and logs an error naming the key,
				// rather than throwing.
				PlayerPrefs.SetString("PopStarArcade/broken", "not json");
				Assert.False(DataStorageManager.instance.LoadString("broken").valid);
				Assert.Contains(EngineHost.errors, e => e.Contains("can't parse key 'broken'"));
			}
		}

		[Fact]
		public void ARequestAsksTheNetworkStorageBesideTheLocalOne()
		{
			using (var run = new Run()) {
				DataStorageManager.instance.SaveString("best", "1234");
				var answers = new List<string>();
				DataStorageManager.instance.RequestString("best", (key, value) => answers.Add(value.parsed), key => answers.Add("timeout"));
				// OnLoadedInfo lets the pending request complete; a list holding just "1234" shows
				// the success callback ran once and the timeout never did.
				NetworkManager.instance.OnLoadedInfo();
				Assert.Equal(new[] { "1234" }, answers);
			}
		}

		[Fact]
		public void ARequestTheStorageAnswersWithNoValueDoesNotTimeOut()
		{
			using (var run = new Run()) {
				var timeouts = new List<string>();
				// The success callback is null here; after the answer, 11 seconds of waiting still
				// fire no timeout.
				DataStorageManager.instance.RequestString("unsaved", null, key => timeouts.Add(key));
				NetworkManager.instance.OnLoadedInfo();
				run.Do("wait 11");
				Assert.Empty(timeouts);
			}
		}

		[Fact]
		public void DataTogglerShowsItsTargetByTheWatchedValue()
		{
			using (var run = new Run()) {
				PSAFactors factors = new GameObject("Factors").AddComponent<PSAFactors>();
				GameObject goal = new GameObject("Goal");
				GameObject holder = new GameObject("Toggler");
				holder.SetActive(false);
				DataToggler toggler = holder.AddComponent<DataToggler>();
				toggler.target = goal;
				toggler.dataContainer = factors;
				toggler.dataName = "targetScore";
				// Compared with MoreOrEqual against "1000", the goal is hidden at wake, shown at
				// 1500 and hidden again at 999, each time right on assignment with no frame
				// passing.
				toggler.comparer = DataToggler.Comparer.MoreOrEqual;
				toggler.targetValue = "1000";
				holder.SetActive(true);
				Assert.False(goal.activeSelf);

				factors.targetScore = 1500;
				Assert.True(goal.activeSelf);
				factors.targetScore = 999;
				Assert.False(goal.activeSelf);

				// Once destroyed it hears nothing more.
				UnityEngine.Object.Destroy(holder);
				// Destroy takes effect at the end of the frame, so a frame must pass before the
				// change that goes unheard.
				run.Do("wait 0.1");
				factors.targetScore = 2000;
				Assert.False(goal.activeSelf);
			}
		}

		enum Step { First, Second, Skipped, Last, Stay }

		/// <summary>
		/// Statuses act through methods named after them, OnEnter…, OnLeave… and Process…, with the
		/// last run as a coroutine.
		/// </summary>
		class Walker : LogicStatusBase<Step>
		{
			public List<string> calls = new List<string>();
			void OnEnterFirst() { calls.Add("enter First"); }
			void OnLeaveFirst() { calls.Add("leave First"); }
			/// <summary>
			/// EnterStatus in the middle of the process hands over to Last. The process still runs
			/// to its next yield, logging "after EnterStatus", and is then stopped, so "never" is
			/// never logged.
			/// </summary>
			IEnumerator ProcessSecond()
			{
				calls.Add("process Second");
				yield return null;
				EnterStatus(Step.Last);
				calls.Add("after EnterStatus");
				yield return null;
				calls.Add("never");
			}
			void OnEnterSkipped() { calls.Add("enter Skipped"); }
			void OnEnterLast() { calls.Add("enter Last"); }
			/// <summary>
			/// Last moves on to Stay; Skipped is never entered because Second's process jumps
			/// straight to Last.
			/// </summary>
			public override Step GetNextStatus(Step status) { return status == Step.Last ? Step.Stay : base.GetNextStatus(status); }
		}

		[Fact]
		public void LogicWalksStatusesByNameAndAStatusEnteredInAProcessWins()
		{
			using (var run = new Run()) {
				Walker walker = new GameObject("Walker").AddComponent<Walker>();
				var changes = new List<string>();
				walker.onChangeStatus.Add((prev, next) => changes.Add(prev + ">" + next));
				walker.EnterLogic();
				run.Do("wait 1");
				Assert.Equal(Step.Stay, walker.status);
				Assert.Equal(new[] { "enter First", "leave First", "process Second", "enter Last", "after EnterStatus" }, walker.calls);
				// The first change reports First>First, the entry into the starting status; each
				// later change pairs the old status with the new one.
				Assert.Equal(new[] { "First>First", "First>Second", "Second>Last", "Last>Stay" }, changes);
			}
		}

		[Fact]
		public void TimersCountDownInSimulatedTimeAndNotify()
		{
			using (var run = new Run()) {
				// The clock is fixed to a known UTC instant, so the timer values depend only on
				// the simulated waits.
				Clock.Init(new DateTime(2026, 12, 14, 8, 0, 0, DateTimeKind.Utc));
				TimerData timer = new TimerData();
				timer.useUtc = true;
				int notified = 0;
				timer.onNotify.Add(t => notified++);
				TimerManager.instance.RegisterTimer(timer);
				// Start notifies at once. Over 3 s the value runs from 0 to 90, so 2 s in it is
				// near 60, and the range allows for frame steps. After 4 s it is done at 90, with
				// a second notice.
				timer.Start(TimeSpan.FromSeconds(3), 0d, 90d);
				Assert.Equal(1, notified);

				run.Do("wait 2");
				Assert.True(timer.isActive);
				Assert.InRange(timer.value, 55d, 65d);
				Assert.Equal(1, notified);

				run.Do("wait 2");
				Assert.False(timer.isActive);
				Assert.Equal(90d, timer.value);
				Assert.Equal(2, notified);
			}
		}

		[Fact]
		public void ARunningTimerRestartedInTheFutureWaitsInactive()
		{
			using (var run = new Run()) {
				Clock.Init(new DateTime(2026, 12, 14, 8, 0, 0, DateTimeKind.Utc));
				TimerData timer = new TimerData();
				timer.useUtc = true;
				TimerManager.instance.RegisterTimer(timer);
				timer.Start(TimeSpan.FromSeconds(3), 0d, 90d);
				run.Do("wait 1");
				// Restarted with a start time 10 s ahead, the timer stays inactive at its
				// from-value 0 even 2 s later, rather than carrying on its first run.
				timer.Start(Clock.UtcNow.AddSeconds(10), TimeSpan.FromSeconds(3), 0d, 90d);

				run.Do("wait 2");
				Assert.False(timer.isActive);
				Assert.Equal(0d, timer.value);
			}
		}

		[Fact]
		public void ATimerThatHandsOverToTheNextWhenDoneLeavesTheOthersRunning()
		{
			using (var run = new Run()) {
				Clock.Init(new DateTime(2026, 12, 14, 8, 0, 0, DateTimeKind.Utc));
				TimerData first = new TimerData(), next = new TimerData(), other = new TimerData();
				first.useUtc = next.useUtc = other.useUtc = true;
				first.onNotify.Add(t => {
					// The notice sent at start arrives while the timer is active and is ignored;
					// only the finishing notice hands over.
					if (t.isActive)
						return;
					// The timer list changes inside the manager's notify; the assert below shows
					// no InvalidOperationException, which a List changed during foreach would
					// throw.
					TimerManager.instance.UnregisterTimer(t);
					TimerManager.instance.RegisterTimer(next);
					next.Start(TimeSpan.FromSeconds(1), 0d, 1d);
				});
				TimerManager.instance.RegisterTimer(first);
				TimerManager.instance.RegisterTimer(other);
				first.Start(TimeSpan.FromSeconds(1), 0d, 1d);
				other.Start(TimeSpan.FromSeconds(3), 0d, 3d);

				run.Do("wait 1.5");
				Assert.DoesNotContain(EngineHost.errors, e => e.Contains("InvalidOperationException"));
				run.Do("wait 2");
				// After 3.5 s in all, next (started near 1 s) has run its 1 s to 1, and other has
				// run its 3 s to 3.
				Assert.Equal(1d, next.value);
				Assert.Equal(3d, other.value);
			}
		}

		[Fact]
		public void QualityLevelTurnsParticleSystemsOnAndOff()
		{
			using (var run = new Run()) {
				GameObject fx = new GameObject("FX");
				fx.SetActive(false);
				fx.AddComponent<ParticleSystem>();
				GameObject high = new GameObject("High");
				high.transform.parent = fx.transform;
				ParticleSystem highSystem = high.AddComponent<ParticleSystem>();
				PerfParticleSystem perf = fx.AddComponent<PerfParticleSystem>();
				// minLevel 1 keeps the high system hidden at wake; raising optionLevel to 2 shows
				// it at once.
				perf.options.Add(new PerfParticleSystem.Option { particleSystem = highSystem, minLevel = 1 });
				fx.SetActive(true);
				Assert.False(high.activeSelf);

				PerfManager.instance.optionLevel = 2;
				Assert.True(high.activeSelf);
			}
		}

		class Tuning : MonoBehaviour
		{
			[DataSerializable] public int level = 1;
			/// <summary>
			/// Only fields marked DataSerializable are saved; notSaved is left out.
			/// </summary>
			[DataSerializable("Hard")] public float speed = 1f;
			[DataSerializable] public List<string> names = new List<string>();
			public int notSaved;
		}

		/// <summary>
		/// Adds the serializer, registers the component and then calls SetupDefaultConfigurations,
		/// in the order each serializer test needs.
		/// </summary>
		static DataSerializer Serializer(Tuning tuning)
		{
			DataSerializer serializer = tuning.gameObject.AddComponent<DataSerializer>();
			serializer.componentsToSerialize.Add(tuning);
			serializer.SetupDefaultConfigurations();
			return serializer;
		}

		[Fact]
		public void SerializerWritesChangedSettingsAndReadsThemBack()
		{
			using (var run = new Run()) {
				GameObject go = new GameObject("Tuning");
				Tuning tuning = go.AddComponent<Tuning>();
				DataSerializer serializer = go.AddComponent<DataSerializer>();
				serializer.componentsToSerialize.Add(tuning);
				serializer.SetupDefaultConfigurations();

				tuning.level = 3;
				tuning.notSaved = 5;
				var dict = new Dictionary<string, string>();
				serializer.SerializeToDict(dict, string.Empty);
				// Only the marked field that differs from its start value is written, keyed as
				// Tuning.level; speed, names and the unmarked notSaved are absent.
				Assert.Equal(new Dictionary<string, string> { { "Tuning.level", "3" } }, dict);
				string json = serializer.SerializeToString(string.Empty);

				tuning.level = 1;
				Assert.True(serializer.SerializeFromString(json, string.Empty));
				Assert.Equal(3, tuning.level);

				// The test expects the TestSettings file to give level 7 and speed 2.5.
				Assert.True(serializer.SerializeFromFile("TestSettings", string.Empty));
				Assert.Equal(7, tuning.level);
				Assert.Equal(2.5f, tuning.speed);

				// A missing file returns false and logs an error naming it.
				Assert.False(serializer.SerializeFromFile("NoSuchSettings", string.Empty));
				Assert.Contains(EngineHost.errors, e => e.Contains("'NoSuchSettings' not exist"));
			}
		}

		[Fact]
		public void SerializerLoadsSavedSettingsAtStartWhileTheyHoldTheirDefaults()
		{
			var run = new Run();
			Tuning tuning = new GameObject("Tuning").AddComponent<Tuning>();
			DataSerializer serializer = Serializer(tuning);
			tuning.level = 3;
			tuning.speed = 2.5f;
			// Saved before the restart: the new component in the restarted run starts at 1 and 1f
			// and takes 3 and 2.5 from storage.
			serializer.SerializeToStorage(string.Empty);
			using (run = run.Restart()) {
				tuning = new GameObject("Tuning").AddComponent<Tuning>();
				serializer = Serializer(tuning);
				serializer.SerializeFromStorage(string.Empty);
				Assert.Equal(3, tuning.level);
				Assert.Equal(2.5f, tuning.speed);
			}
		}

		[Fact]
		public void SerializerGivesASettingWithNothingSavedItsDefault()
		{
			using (var run = new Run()) {
				Tuning tuning = new GameObject("Tuning").AddComponent<Tuning>();
				DataSerializer serializer = Serializer(tuning);
				tuning.speed = 2.5f;
				// With nothing saved, loading sets speed back to its default 1, undoing the 2.5
				// set after setup.
				serializer.SerializeFromStorage(string.Empty);
				Assert.Equal(1f, tuning.speed);
			}
		}

		[Fact]
		public void SerializerGrowsAStringListToAnIndexedKey()
		{
			using (var run = new Run()) {
				Tuning tuning = new GameObject("Tuning").AddComponent<Tuning>();
				DataSerializer serializer = Serializer(tuning);
				// Setting index 1 of an empty list grows it with an empty string at index 0 before
				// Bonus.
				Assert.True(serializer.SerializeFromString("{\"Tuning.names.1\":\"Bonus\"}", string.Empty));
				Assert.Equal(new[] { "", "Bonus" }, tuning.names);
			}
		}
	}
}
