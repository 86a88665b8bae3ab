// Does Unity's part: builds the scenes "home" and "highway" as the editor would hold them, runs
// frames of 0.02 s and takes a player's input as typed commands, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public const float FrameTime = 0.02f;
    public static bool quit;

    // The 15 levels of both scenes: laps, and cars in the race with the player's (at most 8).
    static readonly int[] laps = { 2, 2, 1, 2, 3, 2, 3, 3, 2, 3, 4, 3, 4, 4, 5 };
    static readonly int[] totalVehicles = { 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 8, 8 };
    static readonly string[] vehicles = { "Hatchback", "Roadster" };

    static void Main()
    {
        Start();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
            Run(line);
    }

    public static void Start()
    {
        Engine.AddScene("home", Home);
        Engine.AddScene("highway", Highway);
        Application.quitting += () => quit = true;
        quit = false;
        SceneManager.LoadScene("home");
        Engine.Frame(FrameTime);
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        int frames = 1;
        if (command == "click" && words.Length == 2)
            Click(words[1]);
        else if (command == "key" && words.Length == 2 && Enum.TryParse(words[1], true, out KeyCode key) && char.IsLetter(words[1][0]))
            Engine.Press(key);
        else if (command == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0 && seconds < 3600)
            frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        else if (command == "enter" && words.Length == 3)
            Enter(words[1], words[2]);
        else if (command == "show" && words.Length == 1)
            Show();
        else
            Console.WriteLine("commands: click NAME, key P|O, wait SECONDS, enter CAR OBJECT, show");
        for (int i = 0; i < frames && !quit; i++)
            Engine.Frame(FrameTime);
    }

    static void Click(string name)
    {
        Button button = Engine.ActiveObjects.Where(o => o.name == name).Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null && b.interactable);
        if (button == null)
            Console.WriteLine(name + " cannot be clicked");
        else
            button.onClick.Invoke();
    }

    static GameObject[] Cars() => Engine.ActiveObjects.Where(o => o.GetComponent<InfoList>() != null).ToArray();

    static string CarName(GameObject car) => car.GetComponent<InfoList>().isPlayerCar ? "Player" : car.name.Replace("(Clone)", "");

    static void Enter(string carName, string objectName)
    {
        GameObject car = Cars().FirstOrDefault(c => CarName(c) == carName);
        GameObject target = Engine.ActiveObjects.FirstOrDefault(o => o.name == objectName && o.GetComponent<Collider>() != null);
        if (car == null || target == null)
        {
            Console.WriteLine("no car " + carName + " or object " + objectName + " here");
            return;
        }
        car.transform.position = target.transform.position;
        car.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
    }

    static void Show()
    {
        Print(Engine.ActiveObjects.First(o => o.name == "Canvas").transform, "");
        foreach (GameObject car in Cars())
        {
            InfoList info = car.GetComponent<InfoList>();
            string line = (info.isPlayerCar ? "Player " : "") + car.name.Replace("(Clone)", "");
            if (info.isPlayerCar)
                line += " nitro " + car.GetComponent<RCC_CarControllerV3>().NoS;
            Console.WriteLine(line + (info.textMesh.gameObject.activeInHierarchy ? " [" + info.textMesh.text + "]" : ""));
        }
    }

    static void Print(Transform t, string indent)
    {
        GameObject o = t.gameObject;
        Console.WriteLine(indent + o.name + (o.GetComponent<Text>() != null ? ": " + o.GetComponent<Text>().text : "")
            + (o.GetComponent<Image>()?.sprite != null ? ": " + o.GetComponent<Image>().sprite.name : "")
            + (o.GetComponent<Button>()?.interactable == false ? " (locked)" : "")
            + (t is RectTransform r ? " at " + r.anchoredPosition.x : ""));
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf)
                Print(t.GetChild(i), indent + "  ");
    }

    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var o = new GameObject(name);
        o.transform.SetParent(parent);
        o.SetActive(active);
        return o;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component => Obj(name, parent, active).AddComponent<T>();

    static Text Txt(string name, Transform parent, string text = "", bool active = true)
    {
        Text t = Add<Text>(name, parent, active);
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, Action onClick)
    {
        Button b = Add<Button>(name, parent);
        b.onClick.AddListener(onClick);
        return b;
    }

    // Child 0 is the label, child 1 the lock.
    static Button LockedButton(string name, Transform parent, string label, Action onClick)
    {
        Button b = Btn(name, parent, onClick);
        Txt("Label", b.transform, label);
        Obj("Lock", b.transform);
        return b;
    }

    static void Home()
    {
        SoundManager sound = Add<SoundManager>("SoundManager", null);
        sound.bgAudioSource = sound.gameObject.AddComponent<AudioSource>();
        sound.effectsAudioSource = sound.gameObject.AddComponent<AudioSource>();
        foreach (FieldInfo f in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            f.SetValue(sound, new AudioClip { name = f.Name });

        UnityPurchasing.listing[MyIAPManager_GT.removeAdsId] = "$1.99";
        UnityPurchasing.listing[MyIAPManager_GT.unlockAllVehiclesId] = "$2.99";
        UnityPurchasing.listing[MyIAPManager_GT.unlockAllLevelsId] = "$4.99";
        MyIAPManager_GT iap = Add<MyIAPManager_GT>("IAPManager", null);

        Transform canvas = Obj("Canvas", null).transform;
        MainMenu menu = canvas.gameObject.AddComponent<MainMenu>();
        Transform main = Obj("MainPanel", canvas).transform;
        menu.mainPanel = main.gameObject;
        menu.coinsText = Txt("Coins", main);
        Btn("Play", main, menu.Play);
        Btn("Store", main, menu.OpenStore);
        Btn("Settings", main, menu.OpenSettings);
        Btn("RateUs", main, menu.RateUs);
        Btn("MoreGames", main, menu.MoreGame);
        menu.removeAdsButton = Btn("RemoveAds", main, iap.RemoveAds).gameObject;
        Btn("Quit", main, menu.Quit);

        Transform mode = Obj("ModePanel", canvas, false).transform;
        menu.modePanel = mode.gameObject;
        Btn("FreeDrive", mode, () => menu.SelectMode(0));
        Btn("Race", mode, () => menu.SelectMode(1));
        Btn("Vehicles", mode, menu.OpenBikesPanel);
        Btn("ModeBack", mode, menu.BackFromModeSelection);

        VehicleSelection vehiclePanel = Add<VehicleSelection>("VehiclePanel", canvas, false);
        menu.vehicleSelectionPanel = vehiclePanel.gameObject;
        vehiclePanel.modePanel = mode.gameObject;
        vehiclePanel.vehicleButtons = vehicles.Select((v, i) => LockedButton("Vehicle" + i, vehiclePanel.transform, v, () => vehiclePanel.SelectVehicle(i))).ToArray();
        Btn("VehicleBack", vehiclePanel.transform, vehiclePanel.Back);

        LevelSelection levelPanel = Add<LevelSelection>("LevelPanel", canvas, false);
        vehiclePanel.levelSelectionPanel = levelPanel.gameObject;
        levelPanel.vehicleSelectionPanel = vehiclePanel.gameObject;
        levelPanel.laps = laps;
        levelPanel.opponents = totalVehicles.Select(n => n - 1).ToArray();
        levelPanel.lapsText = Txt("Laps", levelPanel.transform);
        levelPanel.opponentsText = Txt("Opponents", levelPanel.transform);
        levelPanel.content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
        levelPanel.content.SetParent(levelPanel.transform);
        levelPanel.levelButtons = laps.Select((n, i) => LockedButton("Level" + i, levelPanel.content, "Level " + (i + 1), () => levelPanel.SelectLevel(i))).ToArray();
        Btn("Left", levelPanel.transform, levelPanel.Left);
        Btn("Right", levelPanel.transform, levelPanel.Right);
        Btn("LevelBack", levelPanel.transform, levelPanel.Back);
        levelPanel.loadingPanel = Txt("Loading", canvas, "Loading...", false).gameObject;

        IAPPanel store = Add<IAPPanel>("StorePanel", canvas, false);
        menu.storePanel = store.gameObject;
        store.coinsText = Txt("StoreCoins", store.transform);
        store.reward1Text = Txt("Reward1", store.transform);
        store.reward2Text = Txt("Reward2", store.transform);
        Btn("CoinPack1", store.transform, store.RewardCoinPack1);
        Btn("CoinPack2", store.transform, store.RewardCoinPack2);
        Btn("CoinPack3", store.transform, store.RewardCoinPack3);
        Btn("BuyRemoveAds", store.transform, store.RemoveAds);
        Btn("BuyAllVehicles", store.transform, store.UnlockAllVehicles);
        Btn("BuyAllLevels", store.transform, store.UnlockAllLevels);
        foreach (string product in new[] { "RemoveAdsPrice", "AllVehiclesPrice", "AllLevelsPrice" })
        {
            LocalPrice price = Add<LocalPrice>(product, store.transform);
            price.price = price.gameObject.AddComponent<Text>();
            price.isRemoveAd = product == "RemoveAdsPrice";
            price.isUnlockAllVehicles = product == "AllVehiclesPrice";
            price.isUnlockAllLevels = product == "AllLevelsPrice";
        }
        Btn("StoreBack", store.transform, store.Back);

        menu.settingsPanel = Obj("SettingsPanel", canvas, false);
        Btn("SettingsClose", menu.settingsPanel.transform, menu.CloseSettings);
        menu.quitPanel = Obj("QuitPanel", canvas, false);
        Btn("QuitYes", menu.quitPanel.transform, menu.QuitYes);
        Btn("QuitNo", menu.quitPanel.transform, menu.QuitNo);
    }

    static GameObject Trigger(string name, string tag, Transform parent, Vector3 position)
    {
        GameObject o = Obj(name, parent);
        o.tag = tag;
        o.AddComponent<Collider>();
        o.transform.position = position;
        return o;
    }

    static GameObject Car(string name, Transform parent, Vector3 position, bool player)
    {
        GameObject car = Obj(name, parent);
        car.transform.position = position;
        car.AddComponent<Rigidbody>();
        InfoList info = car.AddComponent<InfoList>();
        info.isPlayerCar = player;
        info.textMesh = Add<TextMeshPro>("Label", car.transform);
        if (player)
        {
            M_CarController controller = car.AddComponent<M_CarController>();
            controller.coinsPS = Add<ParticleSystem>("CoinsEffect", car.transform);
            controller.nitroPS = Add<ParticleSystem>("NitroEffect", car.transform);
        }
        else
        {
            car.AddComponent<RCC_AICarController>();
        }
        car.AddComponent<RCC_CarControllerV3>();
        return car;
    }

    // Result panels hold their title at child 0 of child 0.
    static Transform ResultPanel(string name, string title, Transform canvas, GameManager gm)
    {
        Transform panel = Obj(name, canvas, false).transform;
        Txt("Title", Obj("Header", panel).transform, title);
        Btn("Home", panel, gm.Home);
        Btn("Restart", panel, gm.Restart);
        return panel;
    }

    static void Highway()
    {
        GameManager gm = Add<GameManager>("GameManager", null);
        Transform canvas = Obj("Canvas", null).transform;
        Transform gameplay = Obj("GameplayPanel", canvas, false).transform;
        gm.gameplayPanel = gameplay.gameObject;
        gm.coinsTextGameplay = Txt("Coins", gameplay);
        gm.timerText = Txt("Timer", Obj("TimerBox", gameplay).transform);
        gm.lapsText = Txt("Laps", gameplay);
        gm.nitroBar = Add<Image>("NitroBar", gameplay);
        gm.wrongWayText = Txt("WrongWay", gameplay, "Wrong Way", false).gameObject;
        Btn("Pause", gameplay, gm.Pause);
        Btn("Respawn", gameplay, gm.RespawnCar);
        gm.countText = Txt("Count", canvas);
        gm.countText.gameObject.AddComponent<Animator>();

        Transform pause = Obj("PausePanel", canvas, false).transform;
        gm.pausePanel = pause.gameObject;
        Btn("Resume", pause, gm.Resume);
        Btn("Home", pause, gm.Home);
        Btn("Restart", pause, gm.Restart);

        Transform complete = ResultPanel("MissionCompletePanel", "Level Complete", canvas, gm);
        gm.missionCompletePanel = complete.gameObject;
        gm.coinsTextGameComplete = Txt("Coins", complete);
        gm.positionText = Txt("Position", complete);
        gm.stars = new[] { "Star1", "Star2", "Star3" }.Select(s => Add<Image>(s, complete, false)).ToArray();
        gm.starYellow = new Sprite { name = "yellow star" };
        gm.starGrey = new Sprite { name = "grey star" };
        gm.nextButton = Btn("Next", complete, gm.Next).gameObject;
        Transform fail = ResultPanel("MissionFailPanel", "Mission Fail", canvas, gm);
        gm.missionFailPanel = fail.gameObject;
        gm.coinsTextGameover = Txt("Coins", fail);

        gm.confetti = Obj("Confetti", null, false);
        gm.adsCallerComplete = Obj("AdsCallerComplete", null, false);
        gm.adsCallerFail = Obj("AdsCallerFail", null, false);
        gm.redLightsMat = new Material();
        gm.greenLightsMat = new Material();
        gm.arrowsMat = new Material();
        gm.rCC_Camera = Add<RCC_Camera>("Camera", null);
        gm.positionManager = Add<PositionManager>("PositionManager", null);

        gm.trackInfo = Add<TrackInfo>("Track", null);
        gm.trackInfo.checkPoints = Obj("CheckPoints", gm.trackInfo.transform).transform;
        Vector3[] ring = { new Vector3(0, 0, 60), new Vector3(0, 0, 200), new Vector3(100, 0, 200), new Vector3(100, 0, 0) };
        LapTriggerScript[] checkPoints = ring.Select((p, i) => Trigger("CheckPoint" + i, "CheckPoint", gm.trackInfo.checkPoints, p).AddComponent<LapTriggerScript>()).ToArray();
        for (int i = 0; i < checkPoints.Length; i++)
            checkPoints[i].nextTrigger = checkPoints[(i + 1) % checkPoints.Length].gameObject;

        gm.endPoint = Trigger("EndPoint", "EndPoint", null, new Vector3(50, 0, 0)).transform;
        gm.endPointPositions = Obj("EndPointPositions", null).transform;
        for (int i = 0; i < laps.Length; i++)
            Obj("Level" + i, gm.endPointPositions).transform.position = new Vector3(50, 0, 5 * i);
        for (int i = 0; i < 3; i++)
        {
            Trigger("Coin" + i, "Coins", null, new Vector3(0, 0, 20 + 10 * i));
            Trigger("Nitro" + i, "Nitro", null, new Vector3(100, 0, 20 + 10 * i));
        }

        // Prefabs sit under an inactive holder, so only their clones run.
        Transform prefabs = Obj("Prefabs", null, false).transform;
        gm.vehiclesPrefabs = vehicles.Select(v => Car(v, prefabs, new Vector3(0, 0, -10), true)).ToArray();
        GameObject[] aiCars = Enumerable.Range(1, 7).Select(i => Car("AI" + i, prefabs, new Vector3(4 * i, 0, -10), false)).ToArray();
        RCC_AIWaypointsContainer[] waypoints = Enumerable.Range(1, 7).Select(i => Add<RCC_AIWaypointsContainer>("Waypoints" + i, null)).ToArray();
        gm.levelsInfo = laps.Select((n, i) => new LevelsInfo
        {
            laps = n,
            totalVehicles = totalVehicles[i],
            levelVehicles = aiCars.Take(totalVehicles[i] - 1).ToArray(),
            rCC_AIWaypointsContainer = waypoints
        }).ToArray();
    }
}
