// Plays the engine's part for GamePlay, since Unity can't run here: stores each NAME=VALUE argument
// as a PlayerPrefs choice, builds the game scene in code as build index 2 (0 is the main menu) and
// calls Start, then runs the host events read from standard input, printing the state after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Load stores the choices and builds the scene before the first state is printed. The loop then
// runs until standard input ends, when ReadLine returns null.
GamePlay game = Host.Load(args);
Console.WriteLine(Host.State(game));

string line;

while ((line = Console.ReadLine()) != null)
{

    // Blank or whitespace-only lines are skipped, so they print no state and never reach Send.
    // There an empty word would fall through to SendMessage and only log that it has no receiver.
    if (line.Trim() != "")
    {

        Host.Send(game, line.Trim());
        Console.WriteLine(Host.State(game));

    }

}

public static class Host
{

    /// <summary>
    /// The GameObject constructor adds the object to GameObject.loaded, so everything made here is
    /// part of the scene that Find and FindObjectsOfType search. A null parent leaves it at the
    /// root. Making it inactive also hides its children from those lookups, through
    /// activeInHierarchy.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool active, params Type[] components)
    {

        GameObject made = new GameObject(name, components);
        made.transform.SetParent(parent?.transform);
        made.SetActive(active);
        return made;

    }

    /// <summary>
    /// The objects are named name0 to name2, for example Rain0, Rain1, Rain2. Their array index is
    /// the one the stored choices select: the tests expect Vehicles[1] to be the active bike for
    /// SelectedVehicle=1.
    /// </summary>
    static GameObject[] MakeThree(string name, GameObject parent, bool active)
    {

        return Enumerable.Range(0, 3).Select(i => Make(name + i, parent, active)).ToArray();

    }

    /// <summary>
    /// Image.fillAmount starts at 1, so each gaze fill is set back to 0 here. The RectTransform is
    /// added so the Image's rectTransform cast succeeds.
    /// </summary>
    static Image Fill(string name)
    {

        Image fill = Make(name, null, true, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        fill.fillAmount = 0;
        return fill;

    }

    /// <summary>
    /// Stores each NAME=VALUE choice, unloads whatever is loaded, builds the game scene with
    /// GamePlay's fields wired as the inspector would, makes it the active scene and calls Start.
    /// </summary>
    public static GamePlay Load(params string[] choices)
    {

        // "Level=4" stores Level as 4. A choice without '=' throws IndexOutOfRangeException on
        // pair[1], and a value that is not an integer throws FormatException.
        foreach (string choice in choices)
        {

            string[] pair = choice.Split('=');
            PlayerPrefs.SetInt(pair[0], int.Parse(pair[1]));

        }

        // Clearing the list drops every object of an earlier Load, so lookups cannot return stale
        // objects. PlayerPrefs and Time.timeScale are static and carry over. The scene changes the
        // tests check (Restart to 2, Continue to 1, MainMenu to 0) are measured against build
        // index 2.
        GameObject.loaded.Clear();
        SceneManager.activeBuildIndex = 2;

        GamePlay game = Make("GamePlay", null, true).AddComponent<GamePlay>();

        game.Environment = MakeThree("Environment", null, false);
        game.rains = MakeThree("Rain", null, true);
        game.LightIntensity = new[] { 1f, 0.6f, 0.3f };
        game.skyBox = new[] { "DaySkybox", "EveningSkybox", "NightSkybox" }.Select(n => new Material { name = n }).ToArray();
        game.CheckPoints = MakeThree("CheckPointSet", null, true);

        // The same two pedal components go to GamePlay and to every bike controller. Whatever
        // input GamePlay writes is therefore what the riding bike's Update reads.
        game.gasPadel = Make("GasPedal", null, true, typeof(RCCUIController)).GetComponent<RCCUIController>();
        game.brakePadel = Make("BrakePedal", null, true, typeof(RCCUIController)).GetComponent<RCCUIController>();
        game.Vehicles = MakeThree("Motorcycle", null, true);

        // Each bike gets a disabled controller, and the tests expect Start to enable only the
        // chosen one. It also gets a Collider for the finish trigger, and its children in a fixed
        // order: Rider, then HeadsetRig holding HeadsetCamera, then ScreenCamera. The tests reach
        // the rig as GetChild(1) and its camera as GetChild(0). Both cameras are tagged MainCamera
        // but start inactive, so Camera.main only finds one that has been switched on.
        foreach (GameObject bike in game.Vehicles)
        {

            RMCRealisticMotorcycleController controller = bike.AddComponent<RMCRealisticMotorcycleController>();
            controller.enabled = false;
            controller.gasPedal = game.gasPadel;
            controller.brakePedal = game.brakePadel;
            bike.AddComponent<Collider>();

            Make(bike.name + "Rider", bike, false);
            GameObject rig = Make(bike.name + "HeadsetRig", bike, true);
            Make(bike.name + "HeadsetCamera", rig, false, typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
            Make(bike.name + "ScreenCamera", bike, false, typeof(Camera), typeof(AudioListener)).tag = "MainCamera";

        }

        // The screen canvas starts inactive and the headset canvas active, and both get the same
        // three texts plus a Bike image. Only the headset's texts carry a prefix, so each name
        // stays unique for Find.
        GameObject screen = Make("ScreenCanvas", null, false, typeof(RectTransform), typeof(Canvas));
        GameObject headset = Make("HeadsetCanvas", null, true, typeof(RectTransform), typeof(Canvas));
        game.canvas = headset.GetComponent<Canvas>();
        game.Canvases = new[] { screen, headset };

        foreach (GameObject hud in game.Canvases)
        {

            string prefix = hud == headset ? "Headset" : "";
            Make(prefix + "CurrencyText", hud, true, typeof(RectTransform), typeof(Text));
            Make(prefix + "DistanceText", hud, true, typeof(RectTransform), typeof(Text));
            Make(prefix + "SpeedText", hud, true, typeof(RectTransform), typeof(Text));
            Make("Bike", hud, true, typeof(RectTransform), typeof(Image));

        }

        // At this point only the headset canvas is active, so these lookups resolve the headset
        // texts. For a screen ride (VR=0), the tests expect Start to point the three fields at the
        // unprefixed texts.
        game.Score = GameObject.Find("HeadsetCurrencyText").GetComponent<Text>();
        game.Distance = GameObject.Find("HeadsetDistanceText").GetComponent<Text>();
        game.Speed = GameObject.Find("HeadsetSpeedText").GetComponent<Text>();

        // Checkpoint markers start hidden. The simple ones also sit under the inactive screen
        // canvas, so they stay out of lookups until that canvas is shown.
        GameObject[] ui = MakeThree("CheckPointUI", headset, false);
        GameObject[] simpleUI = MakeThree("CheckPointUISimple", screen, false);
        game.CheckPointUI0 = ui[0];
        game.CheckPointUI1 = ui[1];
        game.CheckPointUI2 = ui[2];
        game.CheckPointUI0Simple = simpleUI[0];
        game.CheckPointUI1Simple = simpleUI[1];
        game.CheckPointUI2Simple = simpleUI[2];

        // Each traffic mode has one spawner per bike index. The tests expect Mode=2 with
        // SelectedVehicle=1 to switch on carSpawnerMode2[1] alone.
        game.carSpawnerMode1 = MakeThree("TrafficMode1Spawner", null, false);
        game.carSpawnerMode2 = MakeThree("TrafficMode2Spawner", null, false);
        game.carSpawnerMode3 = MakeThree("TrafficMode3Spawner", null, false);

        // The street lights are found only through the PointLight tag.
        Make("StreetLight0", null, true).tag = "PointLight";
        Make("StreetLight1", null, true).tag = "PointLight";

        game.PausePanel = Make("PausePanel", null, false, typeof(RectTransform));
        // Restart and MainMenu have two fills each; State reports only index 0. Loading starts
        // disabled so that turning it on after Restart or Continue can be seen.
        game.RestartImage = new[] { Fill("RestartFill0"), Fill("RestartFill1") };
        game.ContinueImage = Fill("ContinueFill");
        game.MainMenuImage = new[] { Fill("MainMenuFill0"), Fill("MainMenuFill1") };
        Make("Loading", null, true, typeof(RectTransform), typeof(Image)).GetComponent<Image>().enabled = false;

        // These objects are looked up by name or by type. Send's finish event finds "Finish" by
        // name, and State finds the Timmer and MissionCompleted by type.
        Make("BackGroundSound", null, true, typeof(AudioSource));
        Make("HeadTracking", null, true, typeof(CardboardHead));
        Make("Countdown", null, true, typeof(Timmer));
        Make("Finish", null, true, typeof(MissionCompleted), typeof(Collider));

        // Start runs last, so every field and named object it acts on already exists.
        game.gameObject.SendMessage("Start");
        return game;

    }

    /// <summary>
    /// A number N runs N seconds of frames at 60 a second; Escape runs one frame with the key held;
    /// finish has the bike enter the finish trigger; any other word reaches GamePlay as a UI event.
    /// </summary>
    public static void Send(GamePlay game, string hostEvent)
    {

        // Parsing with the invariant culture accepts "0.02" under any locale. Seconds are rounded
        // to whole frames: "0.02" gives 1.2, so 1 frame; "0.3" gives 18; "61" gives 3660. A value
        // of zero or less runs no frame.
        if (float.TryParse(hostEvent, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {

            for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
            {

                RunFrame();

            }

        }

        else if (hostEvent == "Escape")
        {

            // The key is held for that single frame only and released afterwards, so later frames
            // never see it.
            Input.heldKeys.Add(KeyCode.Escape);
            RunFrame();
            Input.heldKeys.Remove(KeyCode.Escape);

        }

        else if (hostEvent == "finish")
        {

            // The selected bike's collider enters the trigger. SelectedVehicle must therefore be 0
            // to 2, or the array index throws.
            GameObject.Find("Finish").SendMessage("OnTriggerEnter", game.Vehicles[PlayerPrefs.GetInt("SelectedVehicle")].GetComponent<Collider>());

        }

        else
        {

            // Words such as Pause, RestartEnter or ContinueExit call GamePlay's method of that
            // name. An unknown word only prints the no-receiver line.
            game.gameObject.SendMessage(hostEvent);

        }

    }

    static void RunFrame()
    {

        // Every frame lasts 1/60 s before scaling. Because deltaTime multiplies by timeScale,
        // frames run while paused advance nothing that reads deltaTime.
        Time.unscaledDeltaTime = 1f / 60;
        MonoBehaviour.RunFrame();

    }

    public static string State(GamePlay game)
    {

        // Only objects active in the hierarchy are found. When one is missing, its fields print
        // empty through the null-conditional reads, and a null Bike prints x as 0.
        Timmer timer = (Timmer)Object.FindObjectOfType(typeof(Timmer));
        MissionCompleted finish = (MissionCompleted)Object.FindObjectOfType(typeof(MissionCompleted));

        return $"scene {SceneManager.GetActiveScene().buildIndex}, timeScale {Time.timeScale}, speed {game.Speed.text}, distance {game.Distance.text}, "
            + $"marker x {game.Bike?.rectTransform.anchoredPosition.x ?? 0:0.##}, gas {game.gasPadel.input}, brake {game.brakePadel.input}, "
            + $"time left {timer?.TimeLeft:0.##}, completed {finish?.missionCompleted}, Level {PlayerPrefs.GetInt("Level")}\n"
            + $"fills: restart {game.RestartImage[0].fillAmount:0.##}, continue {game.ContinueImage.fillAmount:0.##}, main menu {game.MainMenuImage[0].fillAmount:0.##}; "
            + $"music {(GameObject.Find("BackGroundSound")?.GetComponent<AudioSource>().isPlaying == true ? "on" : "off")}; "
            + $"loading {(GameObject.Find("Loading")?.GetComponent<Image>().enabled == true ? "on" : "off")}; "
            + $"ambient {RenderSettings.ambientIntensity}, skybox {RenderSettings.skybox?.name}\n"
            + "active: " + string.Join(", ", GameObject.loaded.Where(g => g.activeInHierarchy).Select(g => g.name));

    }

}
