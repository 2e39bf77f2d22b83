using NorneFen;
using NorneFen.Billing;
using NorneFen.FX;
using NorneFen.Mail;
using NorneFen.Network;
using NorneFen.SNS;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The "Managers" prefab that ManagerLauncher loads: the launcher with every manager under
	/// it, holding the values their inspector fields would.
	/// </summary>
	public static class Managers
	{
		public static void Register(Options options)
		{
			GameObject prefab = EngineHost.BuildAsset(() => Build(options));
			EngineHost.RegisterResource(ManagerLauncher.managerResourceName, prefab);
		}

		static GameObject Build(Options options)
		{
			GameObject root = new GameObject(ManagerLauncher.managerResourceName);
			root.AddComponent<ManagerLauncher>();

			Add<AppManager>(root).appName = "PopStarArcade";
			Add<DataManager>(root);
			DataStorageManager storage = Add<DataStorageManager>(root);
			storage.dataStorages = new DataStorage[] { Add<DataStoragePlayerPrefs>(storage.gameObject), Add<DataStorageNVPServer>(storage.gameObject) };
			Add<PerfManager>(root);
			Add<TimerManager>(root).setTimeURL = options.server.TrimEnd('/') + "/time";
			Add<ObjectCacheManager>(root);
			Add<LocalizationManager>(root);
			Add<SoundManager>(root);
			Add<PopStarArcade.EventManager>(root);
			Add<BillingManager>(root);
			Add<AlvaraHelper>(root, "AlvaraHelper");
			// The offer walls, each on an object named as the host's and the SDKs' messages address it.
			Add<AlvaraOffterWallManager>(root, "AlvaraOffterWallManager");
			Add<DMOfferWallManagerUnity>(root, "DMOfferWallManagerUnity");
			Add<DianRuManagerUnity>(root, "DianRuManagerUnity");
			Add<LimeiManagerUnity>(root, "LimeiManagerUnity");
			Add<YouMiManagerUnity>(root, "YouMiManagerUnity");

			NetworkManager network = Add<NetworkManager>(root);
			ClientNVP nvp = Add<ClientNVP>(network.gameObject);
			nvp.serverURL = options.server;
			network.apis = new ClientApi[] { Add<ClientDummy>(network.gameObject), Add<ClientTest>(network.gameObject), nvp };
			SNSManager sns = Add<SNSManager>(root);
			SNSTest test = Add<SNSTest>(sns.gameObject);
			// The test users' week best scores, as the ranking sorts them.
			test.testData = new[] { new SNSTest.TestData { dataName = "maxScore", dataRange = new Vector2(0f, 5000f) } };
			sns.apis = new SNSApi[] { Add<SNSDummy>(sns.gameObject), test, Add<FacebookManager>(sns.gameObject) };
			Add<MailManager>(root);

			LoginManager login = Add<LoginManager>(root);
			login.snsType = options.sns;
			login.clientType = options.client;
			login.passToLogin = true;
			login.passToConnect = true;
			// The intro goes forward when the login is done.
			login.goForwardAfterLogin = false;
			login.loginErrorKey = "ErrorDialog_Login_Content";

			Navigation navigation = Add<Navigation>(root);
			navigation.forwardScenes = new[] {
				Scene("Intro", Navigation.ActionType.LoadLevelAsync, "MainMenu"),
				Scene("MainMenu", Navigation.ActionType.LoadLevelAsync, "GamePlay"),
			};
			navigation.backwardScenes = new[] {
				new Navigation.Scene { levelName = "MainMenu", actionType = Navigation.ActionType.CommonDialog, commonDialogType = "Quit" },
			};

			PopStarArcade.UIManager ui = Add<PopStarArcade.UIManager>(root);
			Dialogs.Register(ui);

			Add<GameManager>(root);
			Items(Add<PopStarArcade.ItemManager>(root));
			Achievements.Register(Add<MissionManager>(root));
			PSADataManager data = Add<PSADataManager>(root);
			data.gameData = data.gameObject.AddComponent<PSAGameData>();
			data.playData = data.gameObject.AddComponent<PSAPlayData>();
			data.saveData = data.gameObject.AddComponent<PSASaveData>();
			return root;
		}

		static Navigation.Scene Scene(string level, Navigation.ActionType action, string levelToLoad)
		{
			return new Navigation.Scene { levelName = level, actionType = action, levelToLoad = levelToLoad };
		}

		/// <summary>The item templates under the item manager.</summary>
		static void Items(PopStarArcade.ItemManager items)
		{
			GameObject go = items.gameObject;
			// A heart keeps its own count and is bought for coins.
			HeartItem heart = Template<HeartItem>(go, "Heart", 5, 5);
			heart.maxCount = 5;
			heart.countByCoin = false;
			CoinItem coin = Template<CoinItem>(go, "Coin", 30, 0);
			coin.purchaseByCoin = false;
			coin.countByCoin = false;
			int[] coins = { 30, 66, 108, 195, 420, 675 };
			float[] prices = { 2, 4, 6, 10, 20, 30 };
			coin.saleData = new ItemSaleData[coins.Length];
			for (int i = 0; i < coins.Length; i++)
				coin.saleData[i] = new ItemSaleData { storeId = "com.popstar2.psaitem.coin." + (i + 1), count = coins[i], price = prices[i] };
			Template<RetryItem>(go, "Retry", 0, 6);
			Template<ResurrectItem>(go, "Resurrect", 0, 15);
			Template<SaveItem>(go, "Save", 0, 4);
			// Items priced in coins are counted in coins: the player starts with the coin's count.
			Template<GameItem>(go, "Undo", 0, 5).itemFunction = GameItemFunction.Undo;
			Template<GameItem>(go, "Shuffle", 0, 4).itemFunction = GameItemFunction.Shuffle;
			GameItem hammer = Template<GameItem>(go, "Hammer", 0, 8);
			hammer.itemFunction = GameItemFunction.Hammer;
			GameItem paint = Template<GameItem>(go, "Paint", 0, 6);
			paint.itemFunction = GameItemFunction.Paint;
			// The cursor that marks the cell an item is used on.
			hammer.cursor = paint.cursor = Play.Build.Add<UISprite>(null, "Cursor").gameObject.AddComponent<PSACellCursor>();
		}

		/// <summary>A template whose guid and name are name; its object is "name Item", so a click by name finds the buttons.</summary>
		static T Template<T>(GameObject parent, string name, int initCount, int coins) where T : PopStarArcade.ItemTemplate
		{
			T template = Add<T>(parent, name + " Item");
			template.guid = name;
			template.itemName = name;
			template.initCount = initCount;
			template.coins = coins;
			template.shopIconName = "Icon_" + name;
			template.shopSmallIconName = "Icon_" + name + "_Small";
			return template;
		}

		static T Add<T>(GameObject parent) where T : Component { return Play.Build.Add<T>(parent); }
		static T Add<T>(GameObject parent, string name) where T : Component { return Play.Build.Add<T>(parent, name); }
	}
}
