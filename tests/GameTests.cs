/*
 * Runs the game headlessly through Host by feeding it player commands (click, enter, wait, key,
 * show). Each test then reads the console text those commands print and checks PlayerPrefs, the
 * active objects and component state. The constructor points PlayerPrefs at one temp file, wipes
 * it and makes purchases fail, so each test begins with empty prefs unless it sets keys before
 * launching. Start boots from home and Do continues the same session, returning only the new
 * output. Parallel runs are disabled because all tests share static state: Console, the prefs
 * file, Engine objects and Host.quit.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scenes with the commands a player types, from "home" with fresh PlayerPrefs.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance per test, so this reset runs before every test.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.Path = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt");
        PlayerPrefs.DeleteAll();
        // Purchases are refused unless a test sets this to true, as
        // PaidPurchasesGrantTheirProducts does.
        UnityPurchasing.pays = false;
    }

    /// <summary>
    /// A fresh StringWriter replaces Console output on every call, so the returned text holds only
    /// what these commands printed, not earlier output.
    /// </summary>
    static string Do(params string[] commands)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (string command in commands)
            Host.Run(command);
        return output.ToString();
    }

    static string Start(params string[] commands)
    {
        // Calling Start again partway through a test relaunches from home with whatever prefs were
        // already written.
        Host.Start();
        return Do(commands);
    }

    /// <summary>
    /// Goes from home to the first vehicle on the given level. The 0.1 s wait lets the level load,
    /// but the countdown is still running, so callers wait about 4 s before driving.
    /// </summary>
    static void Race(int level = 0, string mode = "Race") => Start("click Play", "click " + mode, "click Vehicle0", "click Level" + level, "wait 0.1");

    /// <summary>
    /// For laps = 2 this yields eight entries, CheckPoint0 to CheckPoint3 and then 0 to 3 again,
    /// because i % 4 wraps the index.
    /// </summary>
    static string[] Laps(string car, int laps = 1) => Enumerable.Range(0, 4 * laps).Select(i => "enter " + car + " CheckPoint" + i % 4).ToArray();

    static bool Shown(string name) => Engine.ActiveObjects.Any(o => o.name == name);

    /// <summary>
    /// Splitting on the part gives one more piece than there are matches. For example, "a yellow
    /// star b yellow star" splits into 3 pieces, so the count is 2.
    /// </summary>
    static int Count(string text, string part) => text.Split(part).Length - 1;

    [Fact]
    public void MainMenuOnLaunch()
    {
        // Both flags are set before launch so the later assertion shows that launching clears
        // them.
        RCC_Settings.Instance.useAccelerometerForSteering = RCC_Settings.Instance.useSteeringWheelForSteering = true;
        PlayerPrefs.SetInt("Coins", 120);
        PlayerPrefs.SetInt("RemoveAds", 1);
        Assert.Contains("Coins: 120", Start("show"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("Sound"));
        Assert.Equal(0, PlayerPrefs.GetInt("Controls", -1));
        Assert.False(RCC_Settings.Instance.useAccelerometerForSteering || RCC_Settings.Instance.useSteeringWheelForSteering);
        Assert.False(Shown("RemoveAds"));
    }

    [Fact]
    public void MenuNavigation()
    {
        Start("click Play");
        Assert.True(Shown("ModePanel") && !Shown("MainPanel"));
        Do("click ModeBack");
        Assert.True(Shown("MainPanel") && !Shown("ModePanel"));
        Do("click Store");
        Assert.True(Shown("StorePanel"));
        Do("click StoreBack", "click Settings");
        Assert.True(Shown("SettingsPanel") && !Shown("StorePanel"));
        Do("click SettingsClose");
        Assert.False(Shown("SettingsPanel"));
        Assert.Contains("OpenURL market://details?id=" + Application.identifier, Do("click RateUs"));
        Assert.Contains("OpenURL https://", Do("click MoreGames"));
        Do("click Quit");
        Assert.True(Shown("QuitPanel"));
        Do("click QuitNo");
        Assert.False(Shown("QuitPanel") || Host.quit);
        Do("click Quit", "click QuitYes");
        Assert.True(Host.quit);
    }

    [Fact]
    public void ModeChoice()
    {
        Start("click Play", "click FreeDrive");
        Assert.Equal(0, PlayerPrefs.GetInt("Mode", -1));
        Assert.True(Shown("VehiclePanel"));
        Do("click VehicleBack", "click Race");
        Assert.Equal(1, PlayerPrefs.GetInt("Mode"));
        Do("click VehicleBack", "click Vehicles");
        Assert.True(Shown("VehiclePanel") && !Shown("ModePanel"));
    }

    [Fact]
    public void VehicleChoice()
    {
        // With fresh prefs Vehicle1 is locked and a click on it is rejected.
        Assert.Contains("Vehicle1 (locked)", Start("click Play", "click Race", "show"));
        Assert.Contains("Vehicle1 cannot be clicked", Do("click Vehicle1"));
        Do("click VehicleBack");
        Assert.True(Shown("ModePanel") && !Shown("VehiclePanel"));
        Do("click Race", "click Vehicle0");
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentVehicle", -1));
        Assert.True(Shown("LevelPanel") && !Shown("VehiclePanel"));
    }

    [Fact]
    public void LevelChoice()
    {
        string panel = Start("click Play", "click Race", "click Vehicle0", "wait 1", "show");
        Assert.Contains("Laps: 2\n    Opponents: 1", panel);
        Assert.Equal(1f, Engine.ActiveObjects.First(o => o.name == "Level0").transform.localScale.x, 3);
        // The test expects two Right clicks issued with no wait between them to land at -400 and
        // show the next level's info (two opponents).
        panel = Do("click Right", "click Right", "wait 1", "show");
        Assert.Contains("Content at -400", panel);
        Assert.Contains("Laps: 2\n    Opponents: 2", panel);
        Assert.Contains("Content at 0", Do("click Left", "wait 1", "show"));
        // A Right issued 0.1 s before leaving and another after re-entering the panel are expected
        // to reach -800.
        Assert.Contains("Content at -800", Do("click Right", "wait 0.1", "click LevelBack", "click Vehicle0", "click Right", "wait 1", "show"));
        // LevelsUnlocked is absent here, so only Level0 is clickable.
        Assert.Contains("Level1 cannot be clicked", Do("click Level1"));
        Do("click LevelBack");
        Assert.True(Shown("VehiclePanel") && !Shown("LevelPanel"));
        Do("click Vehicle0", "click Level0", "wait 0.1");
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentLevel", -1));
        // Level0 spawns a single opponent clone, matching "Opponents: 1" above.
        Assert.True(Shown("AI1(Clone)") && !Shown("AI2(Clone)"));
    }

    static RCC_CarControllerV3[] AiCars() => Engine.ActiveObjects.Where(o => o.GetComponent<RCC_AICarController>() != null).Select(o => o.GetComponent<RCC_CarControllerV3>()).ToArray();

    [Fact]
    public void RaceStart()
    {
        // Unlocking levels and vehicles lets the race run on Level1 with Vehicle1, which is listed
        // as "Player Roadster".
        PlayerPrefs.SetInt("LevelsUnlocked", 1);
        PlayerPrefs.SetInt("UnlockAllVehicles", 1);
        string screen = Start("click Play", "click Race", "click Vehicle1", "click Level1", "wait 0.1", "show");
        // The countdown shows 3, 2 and 1 one second apart, then Go after a further 1.5 s. AI cars
        // cannot drive until Go, and position brackets appear only about 1.5 s after that.
        Assert.Contains("Count: 3", screen);
        Assert.Contains("Player Roadster", screen);
        Assert.True(screen.Contains("AI2") && !screen.Contains("AI3"));
        Assert.All(AiCars(), car => Assert.False(car.canControl));
        Assert.Contains("Count: 2", Do("wait 1", "show"));
        Assert.Contains("Count: 1", Do("wait 1", "show"));
        screen = Do("wait 1.5", "show");
        Assert.Contains("Count: Go", screen);
        Assert.Contains("Laps: Lap 1 / 2", screen);
        Assert.DoesNotContain("[", screen);
        Assert.All(AiCars(), car => Assert.True(car.canControl));
        Assert.Contains("AI2 [", Do("wait 1.5", "show"));
    }

    [Fact]
    public void CheckpointsAndLaps()
    {
        Race();
        // Four seconds clears the countdown. One full lap of checkpoints then advances the display
        // to the last lap.
        Assert.Contains("Lap 2 / 2", Do(["wait 4", .. Laps("Player"), "show"]));
        // CheckPoint0 is due next, so entering CheckPoint2 flags Wrong Way, and entering the due
        // checkpoint clears it.
        Assert.Contains("Wrong Way", Do("enter Player CheckPoint2", "show"));
        Assert.DoesNotContain("Wrong Way", Do("enter Player CheckPoint0", "show"));
        Do("enter Player CheckPoint1", "enter Player CheckPoint2", "enter Player CheckPoint3", "wait 1");
        Assert.True(Shown("MissionCompletePanel"));
    }

    [Fact]
    public void PositionsAndResult()
    {
        Race();
        // Two full laps finish the race, and 3.5 s is enough for the result panel to appear.
        string result = Do([.. Laps("Player", 2), "wait 3.5", "show"]);
        Assert.Contains("You Came at 1st Position", result);
        Assert.Contains("Title: Mission Complete", result);
        Assert.Equal(3, Count(result, "yellow star"));
        Assert.True(Shown("Next"));
        // Finishing first on the newest level raises LevelsUnlocked from 0 to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("LevelsUnlocked"));
        Assert.Contains("Coins: 200", Do("click Home", "show"));
    }

    [Fact]
    public void OnlyFirstPlaceOnTheNewestLevelUnlocks()
    {
        Race();
        // AI1 finishing first does not bring up the panel, because the player has not finished.
        Do([.. Laps("AI1", 2), "wait 1.1"]);
        Assert.False(Shown("MissionCompletePanel"));
        string second = Do([.. Laps("Player", 2), "wait 3", "show"]);
        Assert.Contains("You Came at 2nd Position", second);
        Assert.Contains("Title: Mission Fail", second);
        Assert.Equal(2, Count(second, "yellow star"));
        Assert.False(Shown("Next"));
        // Second place on the newest level leaves LevelsUnlocked at 0, and the title reads Mission
        // Fail.
        Assert.Equal(0, PlayerPrefs.GetInt("LevelsUnlocked"));

        // With LevelsUnlocked at 1, Level0 is no longer the newest, so a win titles "Level
        // Complete" and leaves the count at 1.
        PlayerPrefs.SetInt("LevelsUnlocked", 1);
        Assert.Contains("Title: Level Complete", Do(["click Restart", .. Laps("Player", 2), "wait 1", "show"]));
        Assert.True(Shown("Next"));
        Assert.Equal(1, PlayerPrefs.GetInt("LevelsUnlocked"));
    }

    [Fact]
    public void RankingGoesByLapsThenCheckpointsThenDistance()
    {
        PlayerPrefs.SetInt("LevelsUnlocked", 1);
        Race(1);
        string screen = Do("wait 5", "show");
        // All cars start on equal laps and checkpoints, so distance decides the starting order:
        // player, then AI1, then AI2.
        Assert.Contains("nitro 0 [1]\nAI1 [2]\nAI2 [3]", screen);
        // Passing one checkpoint lifts AI2 above cars with none, whatever their distance.
        Assert.Contains("nitro 0 [2]\nAI1 [3]\nAI2 [1]", Do("enter AI2 CheckPoint0", "show"));
        // A completed lap outranks AI2's single checkpoint, so AI1 leads and the player drops to
        // third.
        Assert.Contains("nitro 0 [3]\nAI1 [1]\nAI2 [2]", Do([.. Laps("AI1"), "show"]));
        // Key P ends the race at once, which scores the player's current 3rd place with one star.
        screen = Do("key P", "wait 3", "show");
        Assert.Contains("You Came at 3rd Position", screen);
        Assert.Equal(1, Count(screen, "yellow star"));
    }

    [Fact]
    public void TimedFreeDrive()
    {
        Race(mode: "FreeDrive");
        // The timer counts down from 150 s, so about 4 s in it reads 146 s, shown as 2 : 26. After
        // 81 s more, 150 − 85 = 65 s shows as 1 : 05.
        Assert.Contains("Timer: 2 : 26", Do("wait 4", "show"));
        string screen = Do("wait 81", "enter Player CheckPoint2", "show");
        Assert.Contains("Timer: 1 : 05", screen);
        // Free drive shows no laps, Wrong Way or positions, has no PositionManager and no
        // EndPoint.
        Assert.False(screen.Contains("Laps") || screen.Contains("Wrong Way") || screen.Contains("["));
        Assert.Null(Object.FindObjectOfType<PositionManager>());
        Assert.Contains("no car Player or object EndPoint here", Do("enter Player EndPoint"));
    }

    [Fact]
    public void TimeRunsOutAfter150SecondsOfPlay()
    {
        Race(mode: "FreeDrive");
        // Play time is 100 + 49 = 149 s, because the 60 s spent paused do not count. Two more
        // seconds pass 150 s and end the run.
        Do("wait 100", "click Pause", "wait 60", "click Resume", "wait 49");
        Assert.False(Shown("MissionFailPanel"));
        Assert.Contains("Title: Time's Up", Do("wait 2", "show"));
    }

    [Fact]
    public void PickUpsAndEndPoint()
    {
        Race();
        // Each coin pickup adds 50 and is saved to PlayerPrefs at once. Each nitro pickup adds 50,
        // and the test expects the total to stop at 100 after three.
        string screen = Do("wait 4", "enter Player Coin0", "enter Player Nitro0", "show");
        Assert.Contains("Coins: 50", screen);
        Assert.Contains("nitro 50", screen);
        Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
        Assert.Contains("nitro 100", Do("enter Player Nitro1", "enter Player Nitro2", "show"));
        Do("enter Player EndPoint", "wait 1");
        Assert.True(Shown("MissionCompletePanel"));
    }

    [Fact]
    public void PauseAndResume()
    {
        Race();
        Rigidbody body = Object.FindObjectOfType<M_CarController>().GetComponent<Rigidbody>();
        Do("wait 4");
        // The velocity is set by hand to check that pausing and resuming leave it unchanged.
        body.velocity = new Vector3(0, 0, 20);
        string paused = Do("click Pause", "wait 5", "show");
        Assert.Contains("PausePanel", paused);
        Assert.Contains("Count: Go", paused);
        // While paused, the countdown text stays on Go and no position brackets show.
        Assert.DoesNotContain("[", paused);
        Do("click Resume");
        Assert.Equal(20, body.velocity.z);
        string resumed = Do("wait 1", "show");
        Assert.DoesNotContain("Count", resumed);
        Assert.Contains("[", resumed);
    }

    [Fact]
    public void HomeRestartNextRespawn()
    {
        Race();
        GameObject car = Object.FindObjectOfType<M_CarController>().gameObject;
        // The car is tilted and moving sideways so Respawn can be seen to reset its rotation to
        // identity and its velocity to zero.
        car.transform.rotation = new Quaternion { x = 1 };
        car.GetComponent<Rigidbody>().velocity = new Vector3(5, 0, 0);
        Do("wait 4", "click Respawn");
        Assert.Equal(Quaternion.identity, car.transform.rotation);
        Assert.Equal(Vector3.zero, car.GetComponent<Rigidbody>().velocity);
        // Restarting from pause starts the countdown again from 3.
        Assert.Contains("Count: 3", Do("click Pause", "click Restart", "show"));
        // Key P wins Level0, and Next loads Level1, which stores CurrentLevel 1 and spawns AI2.
        string next = Do("key P", "wait 1", "click Next", "wait 4", "show");
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.Contains("AI2", next);
        Do("click Pause", "click Home");
        Assert.True(Shown("MainPanel"));
    }

    [Fact]
    public void DebugKeysEndTheRaceOnce()
    {
        Race();
        // Only the first debug key counts: O followed by P fails the race, and P followed by O
        // completes it.
        Do("key O", "key P", "wait 1.1");
        Assert.True(Shown("MissionFailPanel") && !Shown("MissionCompletePanel"));
        Do("click Restart", "key P", "key O", "wait 1.1");
        Assert.True(Shown("MissionCompletePanel") && !Shown("MissionFailPanel"));
    }

    [Fact]
    public void CoinVideos()
    {
        // The clicks are one on CoinPack1, two on CoinPack2 and four on CoinPack3. The test
        // expects 300 coins and the second video reward at 2 of 3 views.
        string store = Start("click Store", "click CoinPack1", "click CoinPack2", "click CoinPack2", "click CoinPack3", "click CoinPack3", "click CoinPack3", "click CoinPack3", "show");
        Assert.Contains("StoreCoins: 300", store);
        Assert.Contains("Reward2: 2 / 3", store);
        // Assigning the same path again and relaunching checks that the partial view count is
        // kept.
        PlayerPrefs.Path = PlayerPrefs.Path;
        Assert.Contains("Reward2: 2 / 3", Start("click Store", "show"));
        // The third CoinPack2 view completes that reward, which resets its count to 0 / 3 and
        // raises coins to 4800.
        store = Do("click CoinPack2", "click CoinPack3", "show");
        Assert.Contains("Reward2: 0 / 3", store);
        Assert.Contains("StoreCoins: 4800", store);
        Assert.Equal(0, PlayerPrefs.GetInt("Video3Count", -1));
    }

    [Fact]
    public void RefusedPurchaseGrantsNothing()
    {
        string store = Start("click Store", "show");
        Assert.Contains("RemoveAdsPrice: $1.99\n    AllVehiclesPrice: $2.99\n    AllLevelsPrice: $4.99", store);
        // With pays false, every buy button reports failure.
        Assert.Contains("failed", Do("click BuyRemoveAds", "click BuyAllVehicles", "click BuyAllLevels", "click RemoveAds"));
        // A refused purchase writes none of the product keys.
        Assert.False(PlayerPrefs.HasKey("RemoveAds") || PlayerPrefs.HasKey("UnlockAllVehicles") || PlayerPrefs.HasKey("LevelsUnlocked"));
        Start();
        Assert.True(Shown("RemoveAds"));
    }

    [Fact]
    public void PaidPurchasesGrantTheirProducts()
    {
        // With payments accepted, the three products must be stored and still apply after a
        // relaunch.
        UnityPurchasing.pays = true;
        Start("click Store", "click BuyRemoveAds", "click BuyAllVehicles", "click BuyAllLevels");
        Start();
        Assert.False(Shown("RemoveAds"));
        Assert.DoesNotContain("(locked)", Do("click Play", "click Race", "show"));
        Assert.DoesNotContain("(locked)", Do("click Vehicle1", "show"));
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentVehicle"));
    }

    [Fact]
    public void OneSoundManagerAcrossScenes()
    {
        Race();
        // The same SoundManager instance is kept so it can be compared after returning home.
        SoundManager sound = SoundManager.instance;
        float volume = sound.bgAudioSource.volume;
        Do("key P", "wait 0.1");
        // Completing a level halves the background volume and plays the level-complete clip.
        Assert.Equal(volume / 2, sound.bgAudioSource.volume);
        Assert.Same(sound.levelCompleteClip, sound.effectsAudioSource.lastPlayed);
        Do("wait 4", "click Home");
        // Going home restores the volume and keeps the same single SoundManager instead of adding
        // a second.
        Assert.Equal(volume, sound.bgAudioSource.volume);
        Assert.Same(sound, SoundManager.instance);
        Assert.Single(Engine.ActiveObjects, o => o.GetComponent<SoundManager>() != null);
    }
}
