using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in holds static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GamePlayTests
{

    // Each ride starts from cleared PlayerPrefs and a running clock; Host.Load clears the scene.
    static GamePlay Ride(params string[] choices)
    {

        // After DeleteAll every unset choice reads 0 from GetInt. timeScale is reset because a
        // pausing test leaves the static value at 0.
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        return Host.Load(choices);

    }

    /// <summary>
    /// Only active objects are searched, so a missing component yields null.
    /// </summary>
    static T Find<T>() => (T)(object)Object.FindObjectOfType(typeof(T));

    static Image Loading => GameObject.Find("Loading").GetComponent<Image>();

    static bool[] Active(GameObject[] objects) => objects.Select(o => o.activeSelf).ToArray();

    [Fact]
    public void RideSetUpAppliesTheStoredChoices()
    {

        // timeScale is set to 0 first so that the assertion below shows Start puts it back to 1.
        PlayerPrefs.DeleteAll();
        Time.timeScale = 0;
        GamePlay game = Host.Load("Level=4", "SelectedVehicle=1", "VR=0", "Mode=2", "EnvironmentGame=1", "WeatherGame=0", "TimeOfDayGame=2");

        Assert.Equal(1, Time.timeScale);
        Assert.False(game.PausePanel.activeSelf);
        Assert.True(game.Environment[1].activeSelf);
        Assert.Equal(new[] { false, false, false }, Active(game.rains));
        Assert.Equal(game.LightIntensity[2], RenderSettings.ambientIntensity);
        Assert.Same(game.skyBox[2], RenderSettings.skybox);
        Assert.Equal(new[] { false, true, false }, Active(game.Vehicles));
        Assert.True(game.Vehicles[1].GetComponent<RMCRealisticMotorcycleController>().enabled);
        Assert.NotNull(GameObject.Find("Motorcycle1Rider"));
        Assert.NotNull(GameObject.Find("Motorcycle1ScreenCamera"));
        Assert.Equal(new[] { true, false }, Active(game.Canvases));
        // With VR=0 the HUD fields are expected to point at the screen canvas's unprefixed texts.
        Assert.Equal(new[] { "CurrencyText", "DistanceText", "SpeedText" }, new[] { game.Score, game.Distance, game.Speed }.Select(t => t.gameObject.name));
        Assert.Equal(new[] { false, true, false }, Active(game.carSpawnerMode2));
        Assert.True(GameObject.Find("BackGroundSound").GetComponent<AudioSource>().isPlaying);

    }

    [Theory]
    [InlineData(0, 0, 3000)]
    [InlineData(1, 0, 3000)]
    [InlineData(2, 1, 4000)]
    [InlineData(3, 2, 4500)]
    public void LevelPicksTheCheckpointSetAndTrackLength(int level, int set, float length)
    {

        GamePlay game = Ride("Level=" + level);
        bool[] expected = Enumerable.Range(0, 3).Select(i => i == set).ToArray();

        Assert.Equal(expected, Active(game.CheckPoints));
        Assert.Equal(expected, Active(new[] { game.CheckPointUI0Simple, game.CheckPointUI1Simple, game.CheckPointUI2Simple }));

        // Two seconds of riding build up distance. The bike is then disabled, which freezes
        // distance, and one more frame (0.02 s) lets the marker catch up. The expected x is metres
        // ridden over track length times 460: 10 m on a 3000 m track gives about 1.53.
        Host.Send(game, "2");
        RMCRealisticMotorcycleController bike = game.Vehicles[0].GetComponent<RMCRealisticMotorcycleController>();
        bike.enabled = false;
        Host.Send(game, "0.02");

        Assert.Equal(bike.distance * 1000 / length * 460, game.Bike.rectTransform.anchoredPosition.x, 3);

    }

    [Theory]
    [InlineData(0, 0.6f)]
    [InlineData(1, 1.25f)]
    [InlineData(2, 1.4f)]
    public void HeadsetRideCarriesTheHudOnTheBike(int vehicle, float height)
    {

        GamePlay game = Ride("VR=1", "SelectedVehicle=" + vehicle);
        // Child 1 is the HeadsetRig, since the Rider is child 0.
        Transform rig = game.Vehicles[vehicle].transform.GetChild(1);

        Assert.True(rig.GetChild(0).gameObject.activeSelf);
        Assert.Same(rig, game.canvas.transform.parent);
        Assert.Same(rig.GetChild(0).GetComponent<Camera>(), game.canvas.worldCamera);
        Assert.Equal(new Vector3(0, height, 1.3f), game.canvas.GetComponent<RectTransform>().anchoredPosition3D);
        Assert.True(Find<CardboardHead>().isEnabled);
        Assert.Equal("HeadsetSpeedText", game.Speed.gameObject.name);
        Assert.Equal(new[] { false, true }, Active(game.Canvases));
        Assert.True(game.CheckPointUI0.activeSelf);

    }

    [Theory]
    [InlineData(1, 0)]
    [InlineData(3, 2)]
    [InlineData(4, -1)]
    public void ModePicksItsTrafficSpawnerAndWeatherOneKeepsTheRain(int mode, int spawners)
    {

        GamePlay game = Ride("WeatherGame=1", "Mode=" + mode, "SelectedVehicle=2");
        GameObject[][] sets = { game.carSpawnerMode1, game.carSpawnerMode2, game.carSpawnerMode3 };

        Assert.Equal(new[] { true, true, true }, Active(game.rains));
        // Vehicle 2 puts the expected spawner at spawners*3+2. Mode 3 gives index 8, the last
        // spawner of mode 3. Mode 4 gives -1, which no index matches, so no spawner may be active.
        Assert.Equal(Enumerable.Range(0, 9).Select(i => i == spawners * 3 + 2), sets.SelectMany(Active));

    }

    [Fact]
    public void RidingHoldsTheGasAndKeepsTheHudCurrent()
    {

        GamePlay game = Ride("Level=1");
        RMCRealisticMotorcycleController bike = game.Vehicles[0].GetComponent<RMCRealisticMotorcycleController>();

        // Two seconds is 120 frames. Gas held from the first frame at acceleration 20 reaches
        // about 40 km/h, hence the check above 30.
        Host.Send(game, "2");

        Assert.Equal(1, game.gasPadel.input);
        Assert.True(bike.Speed > 30 && bike.distance > 0);

        bike.enabled = false;
        Host.Send(game, "0.02");

        Assert.Equal(((int)bike.Speed).ToString(), game.Speed.text);
        Assert.Equal(bike.distance.ToString(), game.Distance.text);

    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(1, true)]
    [InlineData(2, true)]
    public void PointLightsStayOnOnlyForTimesOfDayOneAndTwo(int timeOfDay, bool on)
    {

        GamePlay game = Ride("TimeOfDayGame=" + timeOfDay);

        // One frame lets GamePlay act on the lights. Find sees only active objects, so a light
        // switched off reads as null.
        Host.Send(game, "0.02");

        Assert.Equal(on, GameObject.Find("StreetLight0") != null);

    }

    [Fact]
    public void TimeRunningOutBrakesTheBikeToAStop()
    {

        GamePlay game = Ride();

        // 3660 frames run past the timer's 60 seconds.
        Host.Send(game, "61");

        Assert.True(Find<Timmer>().GameEnd);
        Assert.Equal(0, game.gasPadel.input);
        Assert.Equal(1, game.brakePadel.input);

        // Braking at 40 km/h each second stops even the 160 km/h top speed within 4 s, so 5 s must
        // reach 0.
        Host.Send(game, "5");

        Assert.Equal(0, game.Vehicles[0].GetComponent<RMCRealisticMotorcycleController>().Speed);

    }

    [Fact]
    public void FinishingMovesTheLevelOnAndRestartRidesItAgain()
    {

        GamePlay game = Ride("Level=4");

        Host.Send(game, "1");
        Host.Send(game, "finish");
        // The second finish is ignored because missionCompleted is already set, so Level moves
        // from 4 to 5 once.
        Host.Send(game, "finish");

        Assert.True(Find<MissionCompleted>().missionCompleted);
        Assert.Equal(5, PlayerPrefs.GetInt("Level"));

        // Gas is forced to 0 and six frames are run. The test expects a completed mission to stop
        // GamePlay from holding the gas again.
        game.gasPadel.input = 0;
        Host.Send(game, "0.1");

        Assert.Equal(0, game.gasPadel.input);

        Host.Send(game, "Restart");

        Assert.Equal(4, PlayerPrefs.GetInt("Level"));
        Assert.True(Loading.enabled);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);

    }

    [Theory]
    [InlineData(false, 4)]
    [InlineData(true, 0)]
    public void RestartKeepsTheLevelWithoutACompletedMissionOrAtLevelZero(bool completed, int level)
    {

        GamePlay game = Ride("Level=" + level);
        Find<MissionCompleted>().missionCompleted = completed;

        // Level 4 without a completed mission stays 4. Level 0 stays 0 even when completed.
        Host.Send(game, "Restart");

        Assert.Equal(level, PlayerPrefs.GetInt("Level"));

    }

    [Fact]
    public void PauseFreezesAndResumes()
    {

        GamePlay game = Ride();
        AudioSource music = GameObject.Find("BackGroundSound").GetComponent<AudioSource>();
        // The listener is fetched before pausing, while the active screen camera is Camera.main.
        AudioListener listener = Camera.main.GetComponent<AudioListener>();

        Host.Send(game, "Pause");
        // Eighteen paused frames should leave both the gaze fill and the timer untouched.
        Host.Send(game, "RestartEnter");
        Host.Send(game, "0.3");

        Assert.Equal(0, Time.timeScale);
        Assert.True(game.PausePanel.activeSelf);
        Assert.False(music.isPlaying);
        Assert.False(listener.enabled);
        Assert.Equal(0, game.RestartImage[0].fillAmount);
        Assert.Equal(60, Find<Timmer>().TimeLeft);

        Host.Send(game, "Pause");

        Assert.Equal(1, Time.timeScale);
        Assert.False(game.PausePanel.activeSelf);
        Assert.True(music.isPlaying);
        Assert.True(listener.enabled);

    }

    [Theory]
    [InlineData("Restart", 2, true)]
    [InlineData("Continue", 1, true)]
    [InlineData("MainMenu", 0, false)]
    public void AFullGazeClearsTheFillAndFires(string button, int scene, bool loading)
    {

        GamePlay game = Ride();

        // 0.4 s (24 frames) is not yet a full gaze. A further 0.2 s (36 frames in all) fires the
        // button and must leave every fill empty.
        Host.Send(game, button + "Enter");
        Host.Send(game, "0.4");

        Assert.False(Loading.enabled);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);

        Host.Send(game, "0.2");

        Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(loading, Loading.enabled);
        Assert.DoesNotContain(game.RestartImage.Concat(game.MainMenuImage).Append(game.ContinueImage), fill => fill.fillAmount > 0);

    }

    [Fact]
    public void LeavingAGazeEarlyClearsTheFillAndFiresNothing()
    {

        GamePlay game = Ride();

        Host.Send(game, "ContinueEnter");
        // After 18 frames the fill is past half, so a full gaze would fit well inside the
        // following second. Exiting first must reset it and fire nothing.
        Host.Send(game, "0.3");

        Assert.True(game.ContinueImage.fillAmount > 0.5f);

        Host.Send(game, "ContinueExit");
        Host.Send(game, "1");

        Assert.Equal(0, game.ContinueImage.fillAmount);
        Assert.False(Loading.enabled);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);

    }

    [Fact]
    public void EscapeGoesBackOneSceneAndSkipsTheFrame()
    {

        GamePlay game = Ride();

        // The Escape frame is expected to change the scene to 1 and not to apply the gas.
        Host.Send(game, "Escape");

        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0, game.gasPadel.input);

    }

}
