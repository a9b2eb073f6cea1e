/*
 * Builds a riding level from saved PlayerPrefs choices and then runs its HUD and hold-to-press
 * buttons each frame. Start reads the saved keys (environment, weather, time of day, VR, level,
 * vehicle, mode). It turns on one environment, lighting and skybox, one checkpoint set, one
 * vehicle with a VR or flat canvas, and one traffic spawner. Update copies the motorcycle
 * controller's speed and distance into text, drives the gas and brake inputs, and slides the
 * progress marker. The Enter/Exit methods arm fill timers that, once full, load the restart,
 * continue or main-menu scenes, and Pause freezes time and sound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;

public class GamePlay : MonoBehaviour
{

    public Text Score;

    public Text Distance;

    public Text Speed;

    public Image[] MainMenuImage;

    public Image[] RestartImage;

    public Image ContinueImage;

    /// <summary>
    /// Set by MainMenuEnter and cleared by MainMenuExit; while it is set, Update fills
    /// MainMenuImage and returns to scene 0 once the fill reaches 1.
    /// </summary>
    bool mainmenuBtn;

    bool continueBtn;

    bool restartBtn;

    public GameObject[] Vehicles;

    public GameObject[] Reticles;

    public GameObject[] carSpawnerMode1;

    public GameObject[] carSpawnerMode2;

    public GameObject[] carSpawnerMode3;

    RMCRealisticMotorcycleController RMC;

    public RCCUIController gasPadel;

    public RCCUIController brakePadel;

    Timmer timmerScript;

    public GameObject PausePanel;

    public GameObject[] CheckPoints;

    public GameObject[] Environment;

    public float[] LightIntensity;

    public Material[] skyBox;

    /// <summary>
    /// Index into Environment, read from the "EnvironmentGame" key with no bounds check.
    /// </summary>
    int randomEnv;

    /// <summary>
    /// Read from "TimeOfDayGame"; indexes LightIntensity, and in Update any value other than 1 or 2
    /// switches off every object tagged PointLight.
    /// </summary>
    int randomLightIntensity;

    /// <summary>
    /// Comes from the same key as randomLightIntensity, so skyBox and LightIntensity must list the
    /// times of day in the same order.
    /// </summary>
    int randomSkyBox;

    MissionCompleted missionCompleted;

    /// <summary>
    /// Both level branches in Start set this to true, so the throttle and progress-marker code in
    /// Update runs from the first frame.
    /// </summary>
    bool isLevelSelected;

    public Image Bike;

    public GameObject CheckPointUI0;

    public GameObject CheckPointUI1;

    public GameObject CheckPointUI2;

    public GameObject CheckPointUI0Simple;

    public GameObject CheckPointUI1Simple;

    public GameObject CheckPointUI2Simple;

    public GameObject[] rains;

    public Canvas canvas;

    bool reticleActive;

    public GameObject[] Canvases;

    /// <summary>
    /// Makes the name lookup of the "Bike" image run on the first Update only.
    /// </summary>
    bool isUISelected;

    CardboardHead head;

    void Start()
    {

        missionCompleted = FindObjectOfType(typeof(MissionCompleted)) as MissionCompleted;
        head = FindObjectOfType(typeof(CardboardHead)) as CardboardHead;

        // Time.timeScale is static and survives scene loads, so a scene loaded while paused would
        // otherwise start frozen with the pause panel showing.
        if (Time.timeScale == 0)
        {

            Time.timeScale = 1;
            PausePanel.SetActive(false);

        }

        randomEnv = PlayerPrefs.GetInt("EnvironmentGame");

        Environment[randomEnv].SetActive(true);

        // Weather 0 hides the three rain objects; weather 1 leaves them as they are in the scene.
        if (PlayerPrefs.GetInt("WeatherGame") == 0)
        {

            rains[0].SetActive(false);
            rains[1].SetActive(false);
            rains[2].SetActive(false);

        }

        else if (PlayerPrefs.GetInt("WeatherGame") == 1)
        {

        }


        randomLightIntensity = PlayerPrefs.GetInt("TimeOfDayGame");

        RenderSettings.ambientIntensity = LightIntensity[randomLightIntensity];

        randomSkyBox = PlayerPrefs.GetInt("TimeOfDayGame");

        RenderSettings.skybox = skyBox[randomSkyBox];

        // Outside VR the checkpoint UI references are pointed at the flat-screen variants, so the
        // level code below toggles those instead of the VR ones.
        if (PlayerPrefs.GetInt("VR") == 0)
        {

            CheckPointUI0 = CheckPointUI0Simple;
            CheckPointUI1 = CheckPointUI1Simple;
            CheckPointUI2 = CheckPointUI2Simple;


        }

        // Picks one of three checkpoint sets from Level % 3: remainder 1 gives set 0, remainder 2
        // gives set 1, and remainder 0 gives set 2. Level 0 is handled first because 0 % 3 would
        // otherwise pick set 2. Example: Level 5 gives 5 % 3 = 2, so CheckPoints[1] and
        // CheckPointUI1.
        if (PlayerPrefs.GetInt("Level") == 0)
        {

            CheckPoints[0].SetActive(true);
            CheckPoints[1].SetActive(false);
            CheckPoints[2].SetActive(false);

            CheckPointUI0.SetActive(true);
            CheckPointUI1.SetActive(false);
            CheckPointUI2.SetActive(false);

            isLevelSelected = true;

        }

        else
        {

            isLevelSelected = true;

            if (PlayerPrefs.GetInt("Level") % 3 == 1)
            {

                CheckPoints[0].SetActive(true);
                CheckPoints[1].SetActive(false);
                CheckPoints[2].SetActive(false);

                CheckPointUI0.SetActive(true);
                CheckPointUI1.SetActive(false);
                CheckPointUI2.SetActive(false);

            }

            if (PlayerPrefs.GetInt("Level") % 3 == 2)
            {

                CheckPoints[1].SetActive(true);
                CheckPoints[0].SetActive(false);
                CheckPoints[2].SetActive(false);

                CheckPointUI0.SetActive(false);
                CheckPointUI1.SetActive(true);
                CheckPointUI2.SetActive(false);


            }

            if (PlayerPrefs.GetInt("Level") % 3 == 0)
            {

                CheckPoints[0].SetActive(false);
                CheckPoints[1].SetActive(false);
                CheckPoints[2].SetActive(true);

                CheckPointUI0.SetActive(false);
                CheckPointUI1.SetActive(false);
                CheckPointUI2.SetActive(true);

            }

        }

        // Each vehicle branch enables the chosen vehicle, its controller and its first child, then
        // hides the other two vehicles. In VR the HUD canvas is reparented under child 1 at a
        // per-vehicle height (0.6, 1.25 or 1.4). Otherwise the vehicle's last child and
        // Canvases[0] are enabled and the three text fields are re-bound by name.
        if (PlayerPrefs.GetInt("SelectedVehicle") == 0)
        {

            Vehicles[0].SetActive(true);
            Vehicles[0].GetComponent<RMCRealisticMotorcycleController>().enabled = true;
            Vehicles[0].transform.GetChild(0).gameObject.SetActive(true);

            if (PlayerPrefs.GetInt("VR") == 1)
            {

                Vehicles[0].transform.GetChild(1).GetChild(0).gameObject.SetActive(true);

                canvas.transform.SetParent(Vehicles[0].transform.GetChild(1));
                canvas.worldCamera = Camera.main;
                canvas.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0.6f, 1.3f);

                // Repeated after the vehicle's children are activated, because FindObjectOfType
                // skips inactive objects and the CardboardHead may only now be active.
                head = FindObjectOfType(typeof(CardboardHead)) as CardboardHead;
                head.isEnabled = true;

            }

            else
            {

                Vehicles[0].transform.GetChild(Vehicles[0].transform.childCount - 1).gameObject.SetActive(true);

                Canvases[0].SetActive(true);
                Canvases[1].SetActive(false);

                // GameObject.Find only sees active objects, so these lookups must follow the
                // activation of Canvases[0]. In VR the fields keep their Inspector references.
                Score = GameObject.Find("CurrencyText").GetComponent<Text>();
                Distance = GameObject.Find("DistanceText").GetComponent<Text>();
                Speed = GameObject.Find("SpeedText").GetComponent<Text>();


            }

            Vehicles[1].SetActive(false);
            Vehicles[2].SetActive(false);

        }

        if (PlayerPrefs.GetInt("SelectedVehicle") == 1)
        {

            Vehicles[1].SetActive(true);
            Vehicles[1].GetComponent<RMCRealisticMotorcycleController>().enabled = true;
            Vehicles[1].transform.GetChild(0).gameObject.SetActive(true);

            if (PlayerPrefs.GetInt("VR") == 1)
            {

                Vehicles[1].transform.GetChild(1).GetChild(0).gameObject.SetActive(true);

                canvas.transform.SetParent(Vehicles[1].transform.GetChild(1));
                canvas.worldCamera = Camera.main;
                canvas.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 1.25f, 1.3f);

                head = FindObjectOfType(typeof(CardboardHead)) as CardboardHead;
                head.isEnabled = true;

            }

            else
            {

                Vehicles[1].transform.GetChild(Vehicles[1].transform.childCount - 1).gameObject.SetActive(true);

                Canvases[0].SetActive(true);
                Canvases[1].SetActive(false);

                Score = GameObject.Find("CurrencyText").GetComponent<Text>();
                Distance = GameObject.Find("DistanceText").GetComponent<Text>();
                Speed = GameObject.Find("SpeedText").GetComponent<Text>();

            }

            Vehicles[0].SetActive(false);
            Vehicles[2].SetActive(false);

        }

        if (PlayerPrefs.GetInt("SelectedVehicle") == 2)
        {

            Vehicles[2].SetActive(true);
            Vehicles[2].GetComponent<RMCRealisticMotorcycleController>().enabled = true;
            Vehicles[2].transform.GetChild(0).gameObject.SetActive(true);

            if (PlayerPrefs.GetInt("VR") == 1)
            {

                Vehicles[2].transform.GetChild(1).GetChild(0).gameObject.SetActive(true);

                canvas.transform.SetParent(Vehicles[2].transform.GetChild(1));
                canvas.worldCamera = Camera.main;
                canvas.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 1.4f, 1.3f);

                head = FindObjectOfType(typeof(CardboardHead)) as CardboardHead;
                head.isEnabled = true;

            }

            else
            {

                Vehicles[2].transform.GetChild(Vehicles[2].transform.childCount - 1).gameObject.SetActive(true);

                Canvases[0].SetActive(true);
                Canvases[1].SetActive(false);

                Score = GameObject.Find("CurrencyText").GetComponent<Text>();
                Distance = GameObject.Find("DistanceText").GetComponent<Text>();
                Speed = GameObject.Find("SpeedText").GetComponent<Text>();

            }

            Vehicles[0].SetActive(false);
            Vehicles[1].SetActive(false);

        }

        // Mode 1 to 3 selects a spawner array, indexed by SelectedVehicle, so each array needs one
        // entry per vehicle. Any other Mode enables no spawner.
        if (PlayerPrefs.GetInt("Mode") == 1)
        {

            carSpawnerMode1[PlayerPrefs.GetInt("SelectedVehicle")].SetActive(true);

        }

        if (PlayerPrefs.GetInt("Mode") == 2)
        {

            carSpawnerMode2[PlayerPrefs.GetInt("SelectedVehicle")].SetActive(true);

        }

        if (PlayerPrefs.GetInt("Mode") == 3)
        {

            carSpawnerMode3[PlayerPrefs.GetInt("SelectedVehicle")].SetActive(true);

        }

        // Runs after the unchosen vehicles are deactivated, so FindObjectOfType returns the
        // controller on the selected vehicle.
        timmerScript = FindObjectOfType(typeof(Timmer)) as Timmer;
        RMC = FindObjectOfType(typeof(RMCRealisticMotorcycleController)) as RMCRealisticMotorcycleController;

        GameObject.Find("BackGroundSound").GetComponent<AudioSource>().Play();
    }

    void Update()
    {

        if (!isUISelected)
        {

            Bike = GameObject.Find("Bike").GetComponent<Image>();
            isUISelected = true;

        }

        // Escape loads the scene one build index earlier, and the return skips the rest of this
        // frame.
        if (Input.GetKey(KeyCode.Escape))
        {

            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);

            return;

        }

        if (randomLightIntensity != 2 && randomLightIntensity != 1)
        {

            GameObject[] PointLights = GameObject.FindGameObjectsWithTag("PointLight");

            foreach (GameObject PointLight in PointLights)
            {

                PointLight.SetActive(false);

            }

        }

        // Hold-to-press button: each frame adds deltaTime × 2, so the fill goes from 0 to 1 in
        // about half a second at normal time scale. Both images advance together, but only image 0
        // is tested. On completion the Exit method resets the fill and the flag before the scene
        // changes.
        if (mainmenuBtn == true)
        {

            if (MainMenuImage[0].fillAmount < 1)
            {

                MainMenuImage[0].fillAmount += Time.deltaTime * 2;
                MainMenuImage[1].fillAmount += Time.deltaTime * 2;

            }

            else
            {

                MainMenuExit();
                Quit();

            }

        }

        if (restartBtn == true)
        {

            if (RestartImage[0].fillAmount < 1)
            {

                RestartImage[0].fillAmount += Time.deltaTime * 2;
                RestartImage[1].fillAmount += Time.deltaTime * 2;

            }

            else
            {

                RestartExit();
                Restart();

            }

        }

        if (continueBtn == true)
        {

            if (ContinueImage.fillAmount < 1)
            {

                ContinueImage.fillAmount += Time.deltaTime * 2;

            }

            else
            {

                ContinueExit();
                Continue();

            }

        }

        // Speed is truncated to a whole number and distance is shown as stored; Score is not
        // written here.
        Speed.text = ((int)RMC.Speed).ToString();
        Distance.text = RMC.distance.ToString();

        // When the timer ends, gas is 0 and brake is full. The block below reapplies gas only
        // while neither the mission nor the timer has ended, so the two never conflict within one
        // frame.
        if (timmerScript.GameEnd)
        {

            gasPadel.input = 0;
            brakePadel.input = 1;

        }

        if (isLevelSelected)
        {

            if (!missionCompleted.missionCompleted && !timmerScript.GameEnd)
            {

                gasPadel.input = 1;

            }

            // Marker x = distance × 1000 / track length × 460, with lengths 3000, 4000 and 4500
            // for sets 0, 1 and 2. Example: distance 3 on set 0 gives 3000 / 3000 × 460 = 460. The
            // y position is kept.
            if (CheckPoints[0].activeSelf)
            {

                Bike.rectTransform.anchoredPosition = new Vector2(RMC.distance * 1000 / 3000 * 460, Bike.rectTransform.anchoredPosition.y);

            }

            if (CheckPoints[1].activeSelf)
            {

                Bike.rectTransform.anchoredPosition = new Vector2(RMC.distance * 1000 / 4000 * 460, Bike.rectTransform.anchoredPosition.y);

            }

            if (CheckPoints[2].activeSelf)
            {

                Bike.rectTransform.anchoredPosition = new Vector2(RMC.distance * 1000 / 4500 * 460, Bike.rectTransform.anchoredPosition.y);

            }

        }

    }

    public void Pause()
    {

        // A toggle: timeScale 0 freezes scaled time and physics. The background sound is stopped
        // and the main camera's AudioListener is disabled to mute all audio, and resuming reverses
        // both.
        if (Time.timeScale == 0)
        {

            Time.timeScale = 1;
            PausePanel.SetActive(false);

            GameObject.Find("BackGroundSound").GetComponent<AudioSource>().Play();
            Camera.main.GetComponent<AudioListener>().enabled = true;

        }

        else
        {

            Time.timeScale = 0;
            PausePanel.SetActive(true);

            GameObject.Find("BackGroundSound").GetComponent<AudioSource>().Stop();
            Camera.main.GetComponent<AudioListener>().enabled = false;

        }

    }

    /// <summary>
    /// GameObject.Find needs the "Loading" object to be active. After a completed mission the saved
    /// Level is lowered by one, but never below 0, before the current scene reloads.
    /// </summary>
    public void Restart()
    {

        GameObject.Find("Loading").GetComponent<Image>().enabled = true;

        if (missionCompleted.missionCompleted)
        {

            if (PlayerPrefs.GetInt("Level") > 0)
            {

                PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level") - 1);

            }

        }

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);

    }

    /// <summary>
    /// Loads the previous build index, the same target as Escape, after showing the loading image.
    /// </summary>
    public void Continue()
    {

        GameObject.Find("Loading").GetComponent<Image>().enabled = true;

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);

    }

    public void Quit()
    {

        SceneManager.LoadScene(0);

    }

    /// <summary>
    /// Only arms the timer; Update does the filling and fires Restart.
    /// </summary>
    public void RestartEnter()
    {

        restartBtn = true;

    }

    /// <summary>
    /// Clears the flag and empties both fills so the next Enter starts from zero. Update also calls
    /// this just before Restart.
    /// </summary>
    public void RestartExit()
    {

        restartBtn = false;

        RestartImage[0].fillAmount = 0;
        RestartImage[1].fillAmount = 0;

    }

    public void ContinueEnter()
    {

        continueBtn = true;

    }

    /// <summary>
    /// Also called by Update just before Continue, so a finished fill does not fire again.
    /// </summary>
    public void ContinueExit()
    {
        continueBtn = false;

        ContinueImage.fillAmount = 0;

    }

    public void MainMenuEnter()
    {

        mainmenuBtn = true;

    }

    /// <summary>
    /// Called by Update before Quit as well as from outside, leaving the button empty and unarmed.
    /// </summary>
    public void MainMenuExit()
    {

        mainmenuBtn = false;

        MainMenuImage[0].fillAmount = 0;
        MainMenuImage[1].fillAmount = 0;

    }

}
