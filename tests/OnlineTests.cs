/*
 * Runs the game's network layer against a Server created in-process, or against a Recorder that
 * gives fixed replies. It checks login, cloud saves, mail, rankings, hearts and invitations. Post
 * and Test1Scores write to the server directly, so a test can place another user's data before the
 * client starts. A test disposes the Server partway through to make every later request fail. Row
 * finds a ranking row by friend id so that clicks can address its buttons by path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GameServer;
using MiniJSON;
using NorneFen;
using NorneFen.Network;
using NorneFen.SNS;
using Play;
using PopStarArcade;
using UnityEngine;
using Xunit;
using ItemManager = PopStarArcade.ItemManager;

namespace Tests
{
	/// <summary>
	/// The online jobs against the game-server stand-in, started in-process on a free port. With
	/// seed 2 and 6 the "Test" SNS logs in; with seed 6 its invitations succeed.
	/// </summary>
	public class OnlineTests
	{
		static Options Online(Server server, int seed = 2)
		{
			// Each call makes a fresh data folder through Run.NewData, so a run starts with no
			// local saves.
			return new Options { seed = seed, data = Run.NewData(), client = "NorneFen_NVP", sns = "Test", server = server.url };
		}

		/// <summary>Posts one packet unit as another user's game does; returns its result.</summary>
		static Dictionary<string, object> Post(Server server, string unit)
		{
			using (HttpClient http = new HttpClient()) {
				// The server reads a form field named Packet that holds a JSON array of units, so
				// the single unit is wrapped in brackets.
				var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "Packet", "[" + unit + "]" } });
				// Result blocks until the reply has arrived, which keeps the helper synchronous
				// for the tests.
				string reply = http.PostAsync(server.url, form).Result.Content.ReadAsStringAsync().Result;
				// The reply is a JSON list with one result per unit sent, and only one unit was
				// sent, so element 0 is its result.
				return (Dictionary<string, object>)((List<object>)Json.Deserialize(reply))[0];
			}
		}

		/// <summary>Test1's week best score, open to all, as Test1's game saves it.</summary>
		static void Test1Scores(Server server, int score)
		{
			// The saved value is itself JSON text wrapping the score as Data, so it is escaped
			// twice inside this packet string.
			Post(server, "{\"Type\":21,\"PacketId\":1,\"UserId\":\"Test1\",\"Datas\":{\"maxScore\":{\"Value\":\"{\\\"Time\\\":1,\\\"Access\\\":20,\\\"Encypt\\\":0,\\\"Data\\\":\\\"" + score + "\\\"}\",\"Access\":20}}}");
		}

		/// <summary>
		/// A server in place of the game server: it keeps each body posted to it and answers every
		/// request with a fixed status and body.
		/// </summary>
		sealed class Recorder : IDisposable
		{
			readonly HttpListener mListener = new HttpListener();
			public readonly List<string> bodies = new List<string>();
			public readonly string url;
			public int status = 200;
			public string reply = "[]";

			public Recorder()
			{
				// Binding to port 0 lets the OS choose a free port. The listener is stopped at
				// once so HttpListener can take that port for the url.
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
				free.Stop();
				mListener.Prefixes.Add(url);
				mListener.Start();
				// The background task serves requests until GetContext throws, which happens once
				// Dispose closes the listener.
				Task.Run(() => {
					while (true) {
						HttpListenerContext context;
						try {
							context = mListener.GetContext();
						} catch (Exception) {
							return;
						}
						string body = new StreamReader(context.Request.InputStream).ReadToEnd();
						// Only POST bodies are kept. The lock guards the list because this task
						// appends to it while the test thread runs.
						if (context.Request.HttpMethod == "POST")
							lock (bodies)
								bodies.Add(body);
						// status and reply are read on every request, so values set by an object
						// initializer apply to every request the game makes.
						byte[] bytes = Encoding.UTF8.GetBytes(reply);
						context.Response.StatusCode = status;
						context.Response.OutputStream.Write(bytes, 0, bytes.Length);
						context.Response.Close();
					}
				});
			}

			public void Dispose()
			{
				mListener.Close();
			}
		}

		/// <summary>The name of the ranking row of a user.</summary>
		static string Row(string id)
		{
			// First throws when no row shows that friend, so callers must open the ranking and
			// wait before calling it.
			return UnityEngine.Object.FindObjectsOfType<RankItem>().First(r => r.friend != null && r.friend.id == id).name;
		}

		[Fact]
		public void LoginGoesThroughTheServerAndFailsWhenItIsDown()
		{
			Server server = new Server(0);
			// Test1's score is saved before the client starts, so the friend load during login
			// must fetch 9000 from the server.
			Test1Scores(server, 9000);
			using (var run = new Run(Online(server))) {
				run.Do("wait 8");
				Assert.Equal(LoginStatus.Done, LoginManager.instance.status);
				Assert.Equal(ClientStatus.Normal, NetworkManager.instance.status);
				Assert.Equal(9000, SNSManager.instance.GetFriend("Test1")["maxScore"].number);
				Assert.Equal("MainMenu", Application.loadedLevelName);
			}
			// The url stays the same after Dispose, so the second run is aimed at a server that no
			// longer answers, and its login fails.
			server.Dispose();
			using (var run = new Run(Online(server))) {
				run.Do("wait 8");
				Assert.Equal(LoginStatus.Failed, LoginManager.instance.status);
			}
		}

		[Fact]
		public void AServerAnsweringWithAPageInsteadOfThePacketListFailsTheLogin()
		{
			// The Recorder answers with an HTML page and status 200, which the client cannot read
			// as the JSON packet list.
			using (Recorder page = new Recorder { reply = "<html><body>Service unavailable</body></html>" })
			using (var run = new Run(new Options { seed = 2, data = Run.NewData(), client = "NorneFen_NVP", sns = "Test", server = page.url })) {
				run.Do("wait 8");
				Assert.Equal(LoginStatus.Failed, LoginManager.instance.status);
			}
		}

		[Fact]
		public void AfterAFailedOnlineLoginPlayingOfflineLogsTheOfflinePlayerInAgain()
		{
			Server server = new Server(0);
			// The server is disposed before any use, leaving a url where nothing answers.
			server.Dispose();
			using (var run = new Run(new Options { data = Run.NewData(), client = "NorneFen_NVP", server = server.url })) {
				run.Do("wait 8");
				Assert.Equal(LoginStatus.Failed, LoginManager.instance.status);
				// StandAlone must retry the login offline and end in Done rather than stay Failed.
				run.Do("click Close", "click StandAlone", "wait 8");
				Assert.Equal(LoginStatus.Done, LoginManager.instance.status);
				Assert.Equal("MainMenu", Application.loadedLevelName);
			}
		}

		[Fact]
		public void TheProfileCanBeAskedForBeforeThePlayerIsKnown()
		{
			using (var run = new Run(null, 1, "Test")) {
				run.Do("wait 1");
				Assert.Equal(LoginStatus.Failed, LoginManager.instance.status);
				// After the failed login, InvokeUserInfo must cope with no known player and leave
				// selfFriend's id empty.
				SNSManager.instance.InvokeUserInfo();
				Assert.Equal(string.Empty, SNSManager.instance.selfFriend.id);
			}
		}

		[Fact]
		public void ASecondRunInANewFolderGetsTheCloudSavedValuesBack()
		{
			using (Server server = new Server(0)) {
				using (var run = new Run(Online(server)))
					run.Do("wait 8", "click Play", "wait 8");
				// This second run has a new, empty data folder, so playedGames 1 can only come
				// from the server. The PlayerPrefs check shows the fetched stats were also written
				// locally, with their JSON quotes escaped in the stored text.
				using (var run = new Run(Online(server))) {
					run.Do("wait 8");
					Assert.Equal(1, ManagerBase<PSADataManager>.instance.gameData.stats.playedGames);
					Assert.Contains("playedGames\\\":1", PlayerPrefs.GetString("PopStarArcade/PSAStats"));
				}
			}
		}

		[Fact]
		public void ASaveResentAfterAFailedSendCarriesOnePacket()
		{
			using (Server server = new Server(0))
			using (Recorder down = new Recorder { status = 503 })
			using (var run = new Run(Online(server))) {
				run.Do("wait 8");
				((ClientNVP)NetworkManager.instance.api).serverURL = down.url;
				run.Do("click Play", "wait 12");
				// Two or more bodies mean at least one resend. Each body must hold exactly one
				// Packet field, at its start or after an ampersand, so a resend never carries a
				// second field.
				Assert.True(down.bodies.Count >= 2);
				Assert.All(down.bodies, body => Assert.Single(Regex.Matches(body, "(^|&)Packet=")));
			}
		}

		[Fact]
		public void AFileUploadCarriesItsPacketAndAFailedOneIsReported()
		{
			using (Server server = new Server(0))
			using (Recorder down = new Recorder { status = 503 })
			using (var run = new Run(Online(server))) {
				run.Do("wait 8");
				((ClientNVP)NetworkManager.instance.api).serverURL = down.url;
				var results = new List<bool>();
				// The callback records only the ok flag of each result.
				NetworkManager.instance.UploadFile(new byte[] { 1, 2, 3 }, "picture.png", null, "image/png", null, (ok, url, error) => results.Add(ok));
				run.Do("wait 1");
				// Exactly one body is posted, and it must hold the upload's packet, found by its
				// Type 41.
				Assert.Contains("\"Type\":41", Assert.Single(down.bodies));
				// The 503 must reach the callback as a single false result.
				Assert.Equal(new[] { false }, results);
			}
		}

		[Fact]
		public void TheClockFollowsTheServerTimeButNotWithTheDummyClient()
		{
			// The server's clock runs 100 days ahead. The 0.1-day margin allows for the time the
			// run itself takes.
			using (Server server = new Server(0) { offset = TimeSpan.FromDays(100) }) {
				using (var run = new Run(Online(server))) {
					run.Do("wait 2");
					Assert.InRange((Clock.UtcNow - DateTime.UtcNow).TotalDays, 99.9, 100.1);
				}
				// This run names no client, and Clock.isSystemTime shows that no server time was
				// taken.
				using (var run = new Run(new Options { data = Run.NewData(), server = server.url })) {
					run.Do("wait 2");
					Assert.True(Clock.isSystemTime);
				}
			}
		}

		[Fact]
		public void AMailFromAnotherUserIsCountedListedAndReceivedAndAFailedRefreshShowsTheError()
		{
			using (Server server = new Server(0)) {
				// A mail from Test1 to TestSelf carrying an Undo item is stored before the client
				// starts, so the badge must count it at login.
				Post(server, "{\"Type\":75,\"PacketId\":1,\"UserId\":\"Test1\",\"Name\":\"gift\",\"Status\":1,\"ReceiverId\":\"TestSelf\",\"ContentType\":\"Item\",\"MailValue\":\"Undo\"}");
				using (var run = new Run(Online(server))) {
					Assert.Contains("label Mail Badge: 1", run.Do("wait 8", "show"));
					Assert.Contains("mail from Test1: Item Undo", run.Do("click Mailbox", "show"));
					// The count is read just before receiving, so the assert checks an increase of
					// exactly one.
					int undo = ItemManager.instance.GetItem("Undo").itemCount;
					Assert.DoesNotContain("mail from", run.Do("click Receive", "show"));
					Assert.Equal(undo + 1, ItemManager.instance.GetItem("Undo").itemCount);
					// Disposing the server makes the next mailbox refresh fail. The error must
					// show, and the waiting dialog must be gone.
					server.Dispose();
					string shown = run.Do("click Close", "click Mailbox", "show");
					Assert.Contains("label Text: Could not refresh the mailbox: ", shown);
					Assert.DoesNotContain("Dialog Waiting", shown);
				}
			}
		}

		[Fact]
		public void AMailWhoseItemCannotBeGrantedStaysToBeReceived()
		{
			using (Server server = new Server(0)) {
				// NoSuchItem names no item, so granting fails and the mail must stay listed after
				// Receive.
				Post(server, "{\"Type\":75,\"PacketId\":1,\"UserId\":\"Test1\",\"Name\":\"gift\",\"Status\":1,\"ReceiverId\":\"TestSelf\",\"ContentType\":\"Item\",\"MailValue\":\"NoSuchItem\"}");
				using (var run = new Run(Online(server))) {
					Assert.Contains("mail from Test1", run.Do("wait 8", "click Mailbox", "show"));
					Assert.Contains("mail from Test1", run.Do("click Receive", "show"));
					// Type 71 lists TestSelf's mails straight from the server. MiniJSON reads
					// whole numbers as long, hence 2L for the Status.
					var mail = (Dictionary<string, object>)Assert.Single((List<object>)Post(server, "{\"Type\":71,\"PacketId\":1,\"UserId\":\"TestSelf\"}")["Datas"]);
					Assert.Equal(2L, mail["Status"]);
				}
			}
		}

		[Fact]
		public void AMailCountCallbackCanAskAgainFromItsCallAndTheOthersStillHear()
		{
			using (var run = new Run()) {
				run.Do("wait 8");
				int first = 0, second = 0;
				Action<NetworkManager.MailCountDelegate> again = null;
				// again makes a new request from inside its own callback, on its first call only,
				// so first ends at 2. The second listener, added after it, must still be called
				// exactly once.
				again = d => {
					if (++first == 1)
						NetworkManager.instance.RequestMailCount(again, null);
				};
				NetworkManager.instance.RequestMailCount(again, null);
				NetworkManager.instance.RequestMailCount(d => second++, null);
				run.Do("wait 1");
				Assert.Equal(2, first);
				Assert.Equal(1, second);
			}
		}

		[Fact]
		public void TheRankingListsAppFriendsByScoreAndMovesThePlayersRowToItsNewRank()
		{
			using (Server server = new Server(0)) {
				Test1Scores(server, 9000);
				using (var run = new Run(Online(server))) {
					string shown = run.Do("wait 8", "click Rank", "wait 3", "show");
					// Each ranking line reads rank N: id score, and the regex turns the lines into
					// rank, id and score.
					var rows = Regex.Matches(shown, @"rank (\d+): (\S+) (\d+)").Select(m => new { rank = int.Parse(m.Groups[1].Value), id = m.Groups[2].Value, score = int.Parse(m.Groups[3].Value) }).ToList();
					// The first 11 rows are taken as the app-friend block. The ids of the offline
					// test suggest that block is TestSelf and Test1 to Test10.
					var appRows = rows.Take(11).ToList();
					Assert.Equal("Test1", appRows[0].id);
					// Comparing the scores with their own descending sort checks that the rows are
					// ordered highest first.
					Assert.Equal(appRows.Select(r => r.score).OrderByDescending(s => s), appRows.Select(r => r.score));
					// No rank was kept, so the player's row was made in the first slot and moved down.
					int rank = appRows.Single(r => r.id == "TestSelf").rank;
					// A rank above 1 shows the row moved down. Friend(0,0)/Me shows it is still
					// the object made in the first slot, and scoreRank stores the rank it reached.
					Assert.True(rank > 1);
					Assert.NotNull(Play.Game.Find("Friend(0,0)/Me"));
					Assert.Equal(rank, ManagerBase<PSADataManager>.instance.gameData.scoreRank);
					// The player's own row sends no heart and no invitation.
					Assert.All(Play.Game.Find("Friend(0,0)").GetComponent<RankItem>().buttons, b => Assert.False(b.isEnabled));
				}
			}
		}

		[Fact]
		public void TwoUsersValuesOfOneKeyAreKeptApart()
		{
			using (var run = new Run()) {
				run.Do("wait 8");
				var heard = new List<string>();
				// Both requests wait on the same key, maxScore. Each SetGlobalData below fills the
				// cache as a reply would, and each callback must hear only its own user's value.
				NetworkManager.instance.RequestGlobalData("Test1", "maxScore", d => heard.Add(d.userId + " " + d.value), null);
				NetworkManager.instance.RequestGlobalData("Test2", "maxScore", d => heard.Add(d.userId + " " + d.value), null);
				// The client caches each user of a reply as it comes.
				NetworkManager.instance.SetGlobalData("Test1", "maxScore", "9000");
				NetworkManager.instance.SetGlobalData("Test2", "maxScore", "100");
				Assert.Equal(new[] { "Test1 9000", "Test2 100" }, heard);
				Assert.Equal("9000", NetworkManager.instance.GetGlobalData("Test1", "maxScore", false).value);
			}
		}

		[Fact]
		public void AHeartCooldownEndingUnlocksTheButtonAndHidesTheTime()
		{
			using (Server server = new Server(0))
			using (var run = new Run(Online(server))) {
				run.Do("wait 8");
				// A heart sent to Test1 3 hours 59 minutes 55 seconds ago.
				SNSManager.instance.GetFriend("Test1").SetMailSentTime("Item", Clock.UtcNow - new TimeSpan(3, 59, 55));
				Assert.Matches(@": Test1 \d+\n  label Time: 00:00:0\d\n  button Send Heart \(disabled\)\n", run.Do("click Rank", "wait 1", "show"));
				Assert.Matches(@": Test1 \d+\n  button Send Heart\n", run.Do("wait 8", "show"));
			}
		}

		[Fact]
		public void AHeartArrivesAsAMailAndAnInvitationGivesAHeartEachWithItsCountdown()
		{
			using (Server server = new Server(0))
			using (var run = new Run(Online(server, 6))) {
				run.Do("wait 8", "click Rank", "wait 3");
				string row = Row("Test1");
				run.Do("click " + row + "/App Friend/Send Heart");
				// Just after sending, the heart countdown reads 03:59: and some seconds.
				Assert.StartsWith("03:59:", Play.Game.Find(row + "/Time").GetComponent<UILabel>().text);
				// Test1's mailbox on the server must now hold one heart mail from TestSelf.
				var mails = (List<object>)Post(server, "{\"Type\":71,\"PacketId\":1,\"UserId\":\"Test1\"}")["Datas"];
				var mail = (Dictionary<string, object>)Assert.Single(mails);
				Assert.Equal(new object[] { "TestSelf", "Item", "Heart" }, new[] { mail["SenderId"], mail["ContentType"], mail["MailValue"] });

				// The hearts are set to 3 so that the invitation's reward shows as exactly 4.
				ItemManager.instance.heartItem.itemCount = 3;
				row = Row("Test101");
				string shown = run.Do("click " + row + "/Other Friend/Invite", "show");
				Assert.Equal(4, ItemManager.instance.heartItem.itemCount);
				// The invitation countdown reads 23:59: just after sending.
				Assert.StartsWith("23:59:", Play.Game.Find(row + "/Time").GetComponent<UILabel>().text);
				Assert.DoesNotContain("Dialog Waiting", shown);
				// The heart sent is the friend's to receive, not the player's.
				Assert.DoesNotContain("mail from", run.Do("click Close", "click Mailbox", "show"));
			}
		}

		[Fact]
		public void AFailedHeartShowsTheErrorAndTheWaitEndsAlsoWhenInvitationsAreOff()
		{
			using (Server server = new Server(0))
			using (var run = new Run(Online(server))) {
				run.Do("wait 8", "click Rank", "wait 3");
				// The server goes away after the ranking is shown, so the heart send fails.
				server.Dispose();
				string shown = run.Do("click " + Row("Test1") + "/App Friend/Send Heart", "show");
				Assert.Contains("label Text: Could not send the heart: ", shown);
				Assert.DoesNotContain("Dialog Waiting", shown);
				// With invitations off, the invitation also fails, and the waiting dialog must end
				// in this case too.
				SNSManager.instance.api.invite = false;
				shown = run.Do("click Dialog Common/Close", "click " + Row("Test101") + "/Other Friend/Invite", "show");
				Assert.Contains("label Text: Could not send the invitation: ", shown);
				Assert.DoesNotContain("Dialog Waiting", shown);
			}
		}

		[Fact]
		public void TheOfflineTestClientAndSNSLogInWithTheirFixedUsersAndTheRankingListsThem()
		{
			// The Test client and SNS with seed 6 log in without any server.
			using (var run = new Run(new Options { seed = 6, data = Run.NewData(), client = "Test", sns = "Test" })) {
				string shown = run.Do("wait 8", "click Rank", "wait 3", "show");
				Assert.Equal(LoginStatus.Done, LoginManager.instance.status);
				var ids = Regex.Matches(shown, @"rank \d+: (\S+)").Select(m => m.Groups[1].Value);
				var expected = new[] { "TestSelf" }.Concat(Enumerable.Range(1, 10).Select(i => "Test" + i)).Concat(Enumerable.Range(101, 10).Select(i => "Test" + i));
				// Both sides are sorted, so only the ids are compared and not their order. A
				// duplicate or missing id still fails.
				Assert.Equal(expected.OrderBy(id => id), ids.OrderBy(id => id));
			}
		}
	}
}
