/*
 * Runs the in-race HUD for the player's car. Start reads PlayerPrefs and static menu state to
 * choose tyre wear scaling, control mode, speed units and DRS setup. While RacePhase is 1, Update
 * refreshes the tyre and wing colours and the rpm, turbo, gear and speed readouts every frame.
 * Lap, position and current-car events from the IRDSStatistics singleton, subscribed in OnEnable,
 * drive the lap labels, best times and DRS activation. When the race ends, or the player loses a
 * wheel, gives up or is penalized, prepareFinalStandings or AbortQuali writes results to
 * PlayerPrefs and starts a single async load of a results scene, guarded by startedLoading.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using SA.Common.Pattern;
using admob;
using IRDS;


namespace IRDS.UI
{
    public class odometerHandler : MonoBehaviour
    {
        [Range(-1f, 1f)]
        public float cazzEmmazz;
        /// <summary>
        /// Interstitial ad unit identifier, given in Start both to the ad controller's Init and to
        /// the ad client before the first interstitial is loaded.
        /// </summary>
        private const string myInterstitials = "ca-app-pub-0000000000000000/0000000000";
        private Admob ad;
        [Range(-45, 45)]
        public float angleOfCameraTilt;
        #region Variables
        [Header("onScreenControls")]
        public GameObject tiltCont;
        public GameObject touchCont;
        /// <summary>
        /// Start replaces whatever is assigned here with the "New Layout3" child of touchCont's
        /// parent, so the Inspector value never survives.
        /// </summary>
        public GameObject analogCont;
        /// <summary>
        /// Set in Start only when the actualControl pref is missing or 0 and the cameraTilt pref is
        /// missing or 1. When true, LateUpdate rolls the camera from the filtered accelerometer and
        /// Update retunes the tilt steering every frame.
        /// </summary>
        private bool isTilt;

        [Header("PauseUI")]
        public GameObject pauseUI;

        [Header("ControlUI")]
        public GameObject controlUI;
        public GameObject labelTap;
        public GameObject lapelTilt;

        [Header("DrsCanBeDeployed")]
        public TweenScale dcbd;
        public GameObject alaMobileLabel;
        [HideInInspector]
        public GameObject[] drsDetectors;

        [Header("CarRadar")]
        public UISprite radFL;
        public UISprite radFR;
        public UISprite radRL;
        public UISprite radRR;
        public UISprite fWing;
        public UISprite rWIng;
        /// <summary>
        /// Found by child name in GetAllDataCar. Update reads them every frame, so GetAllDataCar
        /// (reached through OnCurrentCarChanged) must run before the first Update.
        /// </summary>
        private IRDSWheel FL;
        private IRDSWheel FR;
        private IRDSWheel RL;
        private IRDSWheel RR;
        public float[] tempiQualifica = new float[20];
        [Header("TempiRandomFastestLap")]
        public float[] targetTimes = new float[] { 90 };
        public IRDSDrivetrain targetCar;
        public IRDSCarControllInput targetSpeed;
        public IRDSCarCamera targetCam;
        public IRDSManager stGUI;

        public UILabel gearText;
        public UILabel rpmText;
        public UISlider rpmFill;
        public UISlider turboFill;
        public UILabel playerLap;
        public UILabel currentLap;
        public UILabel lastLap;
        public UILabel playerPosition;
        /// <summary>
        /// Resized in Start to HandleGraphicsQuality.rivalsNumber, one entry per finishing slot.
        /// prepareFinalStandings fills them by index, and the penalty helpers then reorder them.
        /// </summary>
        private string[] FinalOrder = new string[20];
        private string[] FastestLaps = new string[20];
        private string[] lapsCompleted = new string[20];
        public GameObject finalUI;
        public GameObject[] lapDecos;
        public GameObject[] ItemsToDisableOnEnd;
        public UILabel Speed;


        /// <summary>
        /// Full-scale values for the rpm and turbo sliders in Update; a reading equal to the
        /// maximum fills the bar to 0.925.
        /// </summary>
        private float maxRPM = 15000;
        private float maxPSI = 50f;
        private string totalLapSeparator = "/";
        public string totalDriversSeparator = "/";
        public UISprite drsIcon;
        public Color drsEnabled;
        public Color drsCanEnable;
        public Color drsOff;

        [Header("DriverAfterMe")]
        public UILabel posAfter;
        public UILabel gapAfter;
        public UILabel nameAfter;
        /// <summary>
        /// Assigned in Start only when not in qualifying. onShowGapWithNext checks !isQuali before
        /// playing it, so the two stay in step.
        /// </summary>
        private TweenScale driverAfterMeAn;
        public UISprite colorAfter;
        /// <summary>
        /// Filled from a file in Start and cut to three upper-case letters. The gap widgets index
        /// it with the rival's driverName parsed as an integer, so driverName must be a number
        /// within 0 to 19.
        /// </summary>
        private string[] customNames = new string[20];

        [Header("Driver before me")]
        public UILabel posBefore;
        public UILabel gapBefore;
        public UILabel nameBefore;
        public UISprite colorBefore;
        private TweenScale driverBeforeMeAn;
        /// <summary>
        /// 1 means the race is running and the HUD is live. 2 means the end was seen last frame and
        /// the results work runs once. Update then sets 3, which has no case, so only the tyre and
        /// wing colours keep updating.
        /// </summary>
        private int RacePhase = 1;

        [Header("Elementi uifinale")]
        public GameObject[] positionObj;
        public UILabel bestLapF;
        public UILabel lastLapF;
        private float lastRPM;
        private float currentRPM;
        /// <summary>
        /// Indexed by MenuUIAnimator.trackNumber for log output in Start and setFastestLap.
        /// trackNumber must lie within 0 to 14, or Start throws before it finishes.
        /// </summary>
        private string[] levelCorr = new string[]
        {
            "melbourne",
            "shangai",
            "sakhir",
            "barcellona",
            "monaco",
            "montreal",
            "a1ring",
            "silverstone",
            "hockenheim",
            "hungaroring",
            "spa",
            "monza",
            "suzuka",
            "interlagos",
            "dubai"
        };

        [Header("Semaforo")]
        public GameObject semaforo;
        public GameObject[] tlightsOn;
        private float lastSpeed;
        public bool useTotalLap = true;
        public bool useTotalDrivers;
        private List<IRDSCarControllerAI> localCarList;
        public IRDSUIMobileControls imc;
        public GameObject maincam;
        private IRDSCarCamera mainCamOb;
        /// <summary>
        /// Per-slot bounds added to targetTimes[0] in generateATimes, so slot 0 gets a time between
        /// 90 and 90.39 s and slot 19 between 91.7 and 92.6 s, using the default target. Each array
        /// has 20 entries, so no slot index may exceed 19.
        /// </summary>
        private float[] pesiPilotiMax = new float[] { 0.39f, 0.40f, 0.6f, 0.7f, 0.64f, 0.65f, 0.9f, 1f, 1.15f, 2.3F, 0.54f, 1.22f, 1.39f, 1.58f, 1.67f, 1.7f, 1.9f, 2.14f, 2.5f, 2.6f };
        /// <summary>
        /// Lower bounds for the same slots as pesiPilotiMax; each entry is at most the matching
        /// maximum, so Random.Range always gets min ≤ max.
        /// </summary>
        private float[] pesiPilotiMin = new float[] { 0f, 0f, 0.05f, 0.08f, 0.09f, 0.08f, 0.4f, 0.5f, 0.61f, 0.59f, 0.54f, 0.59f, 0.71f, 1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f };
        private Rigidbody myRigid;
        private damageLogic dl;
        private int mypos;
        /// <summary>
        /// Read in Update with index 1 as front-left, 0 as front-right, 3 as rear-left and 2 as
        /// rear-right. While a flag is set and the race has not ended, hasLostThisTire runs for
        /// that wheel every frame.
        /// </summary>
        public bool[] wheelFlew = new bool[4];
        public bool isQuali;

        [Header("LoadingSimbol")]
        public GameObject loadSimb;
        public bool playerDNF;
        private int mylaps;
        private bool setComQuali;
        /// <summary>
        /// Set by the first results or qualifying-results load, so later calls to
        /// prepareFinalStandings or AbortQuali never start a second async scene load.
        /// </summary>
        private bool startedLoading;
        /// <summary>
        /// Snapshot of this object's direct children taken in Start. onPause writes 1 into
        /// childPrevState for each child it hides, and onResume reactivates exactly those.
        /// </summary>
        private GameObject[] theseChildren;
        private int[] childPrevState;
        public bool penaltyAfterRace;

        private bool isFirstLap = true;
        private bool isChampionship;

        /// <summary>
        /// Indexed by compound: 0 MegaSoft, 1 PlusSoft, 2 Soft, 3 Medium, 4 Hard. Start may
        /// multiply gripRanges for longer races, and setTireRange sums grip and decay into
        /// totalRange, the divisor for tyre temperature in Update.
        /// </summary>
        float[] gripRanges = new float[5] { 0.055f, 0.165f, 0.275f, 0.55f, 1.65f };
        float[] decayRanges = new float[5] { 0.022f, 0.0275f, 0.0385f, 0.055f, 0.165f };
        float decayRange, totalRange;
        int chosenTire;

        private bool preLap;

        /// <summary>
        /// Holds exactly filterLength accelerometer samples once primed in Start or onSetTilt.
        /// LowPassAccelerometer adds one sample and removes one per call, so the size never
        /// changes.
        /// </summary>
        protected Queue<Vector3> filterDataQueue = new Queue<Vector3>();
        public int filterLength = 10;

        [Header("TeamRadio UI")]
        private TweenScale teamRadioWidget;
        public bool teamCalled;
        /// <summary>
        /// Last reason passed to teamRadioBox; waitToStartCall only logs it.
        /// </summary>
        private int actualCall;
        [Header("TeamRadioAudio")]
        public AudioClip[] calls;
        [HideInInspector]
        public bool[] alreadySaid;
        /// <summary>
        /// Reason parked while a call is playing. forwardSecondCall reads it only once the line is
        /// free, so a later held reason overwrites an earlier one.
        /// </summary>
        private int holdingCall;
        private bool inCall;
        private AudioSource pitAudio;
        private float audioLength;
        [Header("MS,PS,S,M,H")]
        public int gommaScelta;
        [Header("PitWindow")]
        public GameObject pitWindow;
        public bool callAndTrashDebug;
        [HideInInspector]
        public carModifier myCarMod;
        public GameObject steeringWheel;
        public GameObject driverScaled;
        public GameObject fullCar;
        public GameObject halfCar;
        private IRDSLevelLoadVariables llv;
        /// <summary>
        /// Best lap seen after the last accepted lap; OnLapChange writes it back when it rejects a
        /// lap.
        /// </summary>
        private float prevFastest;
        private float prevLast;
        /// <summary>
        /// Camera index cycled 0 → 1 → 2 → 0 by onCamChange and saved to the "favCam" pref on pause
        /// and before results load.
        /// </summary>
        private int favouriteCam;
        [HideInInspector]
        public GameObject wwayOb;
        /// <summary>
        /// Lap count after the last accepted lap event; a rejected lap resets the car's lap counter
        /// to this value.
        /// </summary>
        private int scaledLap;
        private bool setControlsInQuali;
        private int currentSpeed;
        /// <summary>
        /// 1 for km/h, or 0.621 when the speedUnit pref is 1, applied after the ×3.6 in Update.
        /// </summary>
        private float speedConv = 1f;
        /// <summary>
        /// Lets exactly one lap event with a best time under 40 s pass OnLapChange, such as the
        /// first crossing of the line when no lap time exists yet.
        /// </summary>
        private bool lapZero = true;
        /// <summary>
        /// Starts at -1 so the first frame's gear differs from it and the gear label is written at
        /// once.
        /// </summary>
        private int lastGear = -1;
        #endregion

        #region Funcs
        /// <summary>
        /// Looks the name up linearly among the five compound names. An unknown name leaves
        /// chosenTire unchanged, so it stays at index 0 (MegaSoft) if nothing ever matched.
        /// Example: "TireMedium" gives index 3 and, without race scaling, totalRange = 0.55 + 0.055
        /// = 0.605.
        /// </summary>
        public void setTireRange(string tireName)
        {
            string[] myTires = new string[] { "TireMegaSoft", "TirePlusSoft", "TireSoft", "TireMedium", "TireHard" };
            for (int i = 0; i < myTires.Length; i++)
            {
                if (myTires[i] == tireName)
                {
                    chosenTire = i;
                }
            }
            totalRange = gripRanges[chosenTire] + decayRanges[chosenTire];
        }
        /// <summary>
        /// WaitForSeconds(0) still resumes on a later frame, so the saved camera is applied after
        /// every Start in the scene has run.
        /// </summary>
        private IEnumerator waitAFrame()
        {
            yield return new WaitForSeconds(0f);
            if (PlayerPrefs.HasKey("favCam"))
                selFavCam(PlayerPrefs.GetInt("favCam"));
        }
        void Start()
        {

            // Sized to the rival count. prepareFinalStandings indexes localCarList with the same
            // range, so the driver list must hold at least this many cars.
            FinalOrder = new string[HandleGraphicsQuality.rivalsNumber];
            FastestLaps = new string[HandleGraphicsQuality.rivalsNumber];
            lapsCompleted = new string[HandleGraphicsQuality.rivalsNumber];

            #region admobCode
            // Sets up the ad controller and preloads an interstitial, so the ShowInterstitialAd
            // calls at race end and in the menu buttons have one ready.
            Singleton<AndroidAdMobController>.Instance.Init(myInterstitials);
            AndroidAdMob.Client.SetInterstisialsUnitID(myInterstitials);
            AndroidAdMob.Client.LoadInterstitialAd();
            #endregion

            analogCont = touchCont.transform.parent.Find("New Layout3").gameObject;
            Debug.Log("Expected levelNumber= " + levelCorr[MenuUIAnimator.trackNumber]);
            StartCoroutine(waitAFrame());

            // With mph selected, every speed from Update is multiplied by 0.621. The unit label is
            // ItemsToDisableOnEnd[5], so that array needs at least six entries, and the sixth must
            // carry a UILabel.
            if (PlayerPrefs.GetInt("speedUnit") == 1)
            {
                speedConv = 0.621f;
                ItemsToDisableOnEnd[5].GetComponent<UILabel>().text = "mph";
            }

            // The wrong-way banner is loaded from Resources and parented beside this HUD, 180
            // units above its parent's origin, then hidden. Other code shows it, and
            // disableWrongWayAlert hides it.
            wwayOb = Instantiate(Resources.Load("WrongWay") as GameObject);
            wwayOb.transform.parent = transform.parent;
            wwayOb.transform.localPosition = new Vector3(0, 180, 0);
            wwayOb.transform.localScale = Vector3.one;
            wwayOb.SetActive(false);


            // Each matching block rewrites the pit labels and multiplies gripRanges, which
            // lengthens tyre life for longer races.
            if (MenuUIAnimator.raceMode > 0)
            {

                // A missing "Laps" key makes GetInt return 0, so only this block runs. It applies
                // the same labels and multipliers as the 3-4 lap case. With 1, 2 or more than 5
                // laps, no block matches and gripRanges stays unscaled.
                if (!PlayerPrefs.HasKey("Laps"))
                {
                    transform.Find("PitMenu").Find("MediumButton").GetChild(2).GetComponent<UILabel>().text = "~15 Laps";
                    transform.Find("PitMenu").Find("SoftButton").GetChild(2).GetComponent<UILabel>().text = "~10 Laps";
                    transform.Find("PitMenu").Find("PlusButton").GetChild(2).GetComponent<UILabel>().text = "~7 Laps";
                    transform.Find("PitMenu").Find("MegaSoft").GetChild(2).GetComponent<UILabel>().text = "~4 Laps";
                    transform.Find("PitMenu").Find("Hard").GetChild(2).GetComponent<UILabel>().text = "~30 Laps";
                    // Each compound's grip window is scaled before setTireRange reads it: Soft
                    // becomes 0.275 × 2 = 0.55, PlusSoft 0.165 × 3.5 = 0.5775, and Hard is
                    // unchanged.
                    gripRanges = new float[5] { gripRanges[0] * 2, gripRanges[1] * 3.5f, gripRanges[2] * 2, gripRanges[3] * 1.5f, gripRanges[4] };
                }

                if (PlayerPrefs.GetInt("Laps") > 2 && PlayerPrefs.GetInt("Laps") < 5)
                {
                    transform.Find("PitMenu").Find("MediumButton").GetChild(2).GetComponent<UILabel>().text = "~15 Laps";
                    transform.Find("PitMenu").Find("SoftButton").GetChild(2).GetComponent<UILabel>().text = "~10 Laps";
                    transform.Find("PitMenu").Find("PlusButton").GetChild(2).GetComponent<UILabel>().text = "~7 Laps";
                    transform.Find("PitMenu").Find("MegaSoft").GetChild(2).GetComponent<UILabel>().text = "~4 Laps";
                    transform.Find("PitMenu").Find("Hard").GetChild(2).GetComponent<UILabel>().text = "~30 Laps";
                    gripRanges = new float[5] { gripRanges[0] * 2, gripRanges[1] * 3.5f, gripRanges[2] * 2, gripRanges[3] * 1.5f, gripRanges[4] };
                }
                if (PlayerPrefs.GetInt("Laps") == 5)
                {
                    transform.Find("PitMenu").Find("MediumButton").GetChild(2).GetComponent<UILabel>().text = "~30 Laps";
                    transform.Find("PitMenu").Find("SoftButton").GetChild(2).GetComponent<UILabel>().text = "~25 Laps";
                    transform.Find("PitMenu").Find("PlusButton").GetChild(2).GetComponent<UILabel>().text = "~15 Laps";
                    transform.Find("PitMenu").Find("MegaSoft").GetChild(2).GetComponent<UILabel>().text = "~8 Laps";
                    transform.Find("PitMenu").Find("Hard").GetChild(2).GetComponent<UILabel>().text = "~40 Laps";
                    // Five-lap races get the largest scaling, such as MegaSoft 0.055 × 4 = 0.22
                    // and Hard 1.65 × 1.33 ≈ 2.19, so temperatures take longer to reach
                    // totalRange.
                    gripRanges = new float[5] { gripRanges[0] * 4, gripRanges[1] * 7.5f, gripRanges[2] * 5, gripRanges[3] * 3f, gripRanges[4] * 1.33f };
                }

            }
            // Championship mode repeats the same three cases, keyed on the "LapsChamp" pref
            // instead of "Laps".
            if (MenuUIAnimator.raceMode == 0)
            {
                if (!PlayerPrefs.HasKey("LapsChamp"))
                {
                    transform.Find("PitMenu").Find("MediumButton").GetChild(2).GetComponent<UILabel>().text = "~15 Laps";
                    transform.Find("PitMenu").Find("SoftButton").GetChild(2).GetComponent<UILabel>().text = "~10 Laps";
                    transform.Find("PitMenu").Find("PlusButton").GetChild(2).GetComponent<UILabel>().text = "~7 Laps";
                    transform.Find("PitMenu").Find("MegaSoft").GetChild(2).GetComponent<UILabel>().text = "~4 Laps";
                    transform.Find("PitMenu").Find("Hard").GetChild(2).GetComponent<UILabel>().text = "~30 Laps";
                    gripRanges = new float[5] { gripRanges[0] * 2, gripRanges[1] * 3.5f, gripRanges[2] * 2, gripRanges[3] * 1.5f, gripRanges[4] };
                }

                if (PlayerPrefs.GetInt("LapsChamp") > 2 && PlayerPrefs.GetInt("LapsChamp") < 5)
                {
                    transform.Find("PitMenu").Find("MediumButton").GetChild(2).GetComponent<UILabel>().text = "~15 Laps";
                    transform.Find("PitMenu").Find("SoftButton").GetChild(2).GetComponent<UILabel>().text = "~10 Laps";
                    transform.Find("PitMenu").Find("PlusButton").GetChild(2).GetComponent<UILabel>().text = "~7 Laps";
                    transform.Find("PitMenu").Find("MegaSoft").GetChild(2).GetComponent<UILabel>().text = "~4 Laps";
                    transform.Find("PitMenu").Find("Hard").GetChild(2).GetComponent<UILabel>().text = "~30 Laps";
                    gripRanges = new float[5] { gripRanges[0] * 2, gripRanges[1] * 3.5f, gripRanges[2] * 2, gripRanges[3] * 1.5f, gripRanges[4] };
                }
                if (PlayerPrefs.GetInt("LapsChamp") == 5)
                {
                    transform.Find("PitMenu").Find("MediumButton").GetChild(2).GetComponent<UILabel>().text = "~30 Laps";
                    transform.Find("PitMenu").Find("SoftButton").GetChild(2).GetComponent<UILabel>().text = "~25 Laps";
                    transform.Find("PitMenu").Find("PlusButton").GetChild(2).GetComponent<UILabel>().text = "~15 Laps";
                    transform.Find("PitMenu").Find("MegaSoft").GetChild(2).GetComponent<UILabel>().text = "~8 Laps";
                    transform.Find("PitMenu").Find("Hard").GetChild(2).GetComponent<UILabel>().text = "~40 Laps";
                    gripRanges = new float[5] { gripRanges[0] * 4, gripRanges[1] * 7.5f, gripRanges[2] * 5, gripRanges[3] * 3f, gripRanges[4] * 1.33f };
                }
            }
            // Each entry must be non-null and at least three characters long, or Substring throws
            // and the rest of Start does not run.
            readCustomNames a = new readCustomNames();
            a.readNamesFromFile(customNames);
            for (int i = 0; i < customNames.Length; i++)
            {
                customNames[i] = customNames[i].Substring(0, 3);
                customNames[i] = customNames[i].ToUpperInvariant();
            }
            // Any session that is not a race is treated as qualifying for DRS, labels, events and
            // the end-of-session flow.
            if (!preRacepreQuali.isRace)
                isQuali = true;

            lastLap.text = "--:--.--";
            maincam = GameObject.Find("IRDSManager").transform.Find("Main_Camera").gameObject; //carico la camera da interfaccia

            // Tilt is the default: it is chosen when no control has been saved or control 0 is
            // saved, unless the cameraTilt pref is present and not 1.
            if (!PlayerPrefs.HasKey("actualControl") || PlayerPrefs.GetInt("actualControl") == 0)
                if (!PlayerPrefs.HasKey("cameraTilt") || PlayerPrefs.GetInt("cameraTilt") == 1)
                    isTilt = true;

            if (isTilt)
            {
                // Primes the queue with the current reading, so the first averages divide a full
                // set of filterLength samples.
                for (int i = 0; i < filterLength; i++)
                    filterDataQueue.Enqueue(Input.acceleration);
            }

            llv = GameObject.Find("LevelLoad").GetComponent<IRDSLevelLoadVariables>();

            // One flag per clip. teamRadioBox indexes calls 0 to 3 directly, so calls needs at
            // least four clips for every reason to play.
            alreadySaid = new bool[calls.Length];
            // A 2D, non-looping source added at runtime, so the radio clips play at full volume
            // regardless of camera position.
            pitAudio = gameObject.AddComponent<AudioSource>();
            pitAudio.volume = 1;
            pitAudio.loop = false;
            pitAudio.playOnAwake = false;
            pitAudio.spatialBlend = 0;

            teamRadioWidget = transform.Find("BoxCalling").GetComponent<TweenScale>();
            // Runs after the race-length scaling above, so the starting compound's totalRange
            // already includes those multipliers.
            setTireRange(PlayerPrefs.GetString("tire"));

            drsDetectors = GameObject.FindGameObjectsWithTag("drsDetector");
            drsIcon.color = drsOff;
            alaMobileLabel.SetActive(false);

            // Races hide the detectors until lap 2 and grab the gap-widget tweens. Qualifying
            // activates the detector children at once and shows the DRS message after 8 s.
            if (!isQuali)
            {
                for (int i = 0; i < drsDetectors.Length; i++)
                {
                    drsDetectors[i].SetActive(false);
                }
                driverAfterMeAn = gapAfter.transform.parent.GetComponent<TweenScale>();
                driverBeforeMeAn = gapBefore.transform.parent.GetComponent<TweenScale>();
            }
            else
            {
                StartCoroutine(AlaMobileQualiEnabledMsg());
                for (int i = 0; i < drsDetectors.Length; i++)
                {
                    for (int j = 0; j < drsDetectors[i].transform.childCount; j++)
                        drsDetectors[i].transform.GetChild(j).gameObject.SetActive(true);
                }
            }
            if (MenuUIAnimator.raceMode == 0)
                isChampionship = true;
            // Layout 0's dead zone and sensitivity are set here; while tilt is active, Update
            // overrides the sensitivity to 0.45 every frame.
            imc.mobileControlsLayouts[0].accelerometerDeadZone = 0;
            imc.mobileControlsLayouts[0].steerSensitivity = 0.6f;

            // Taken after all children exist, so onPause and onResume can use matching indices
            // into both arrays.
            theseChildren = new GameObject[transform.childCount];
            childPrevState = new int[theseChildren.Length];
            for (int i = 0; i < theseChildren.Length; i++)
            {
                theseChildren[i] = transform.GetChild(i).gameObject;
            }

            pauseUI = transform.parent.transform.Find("PauseScreen").gameObject;
            maincam = GameObject.Find("IRDSManager").transform.Find("Main_Camera").gameObject; //carico la camera da interfaccia
            mainCamOb = maincam.GetComponent<IRDSCarCamera>();
            // prepareFinalStandings treats index i of this list as finishing slot i and index
            // mypos as the player.
            localCarList = IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.GetAllDriversList();
            StartCoroutine(Countdown());
            if (isQuali)
                playerPosition.text = "_";

            // Tells the engine audio the starting camera distance; onCamChange repeats this after
            // each view change.
            targetCar.GetComponent<EngineAudio>().onCamChanged(targetCam.distance);

            myRigid = targetCar.GetComponent<Rigidbody>();

            // Races enable player controls here. Qualifying waits until Update sees
            // IRDSStatistics.canRace become true.
            if (!isQuali)
                enableControlsInQuali();
        }

        /// <summary>
        /// Shows the lights, then after 5 scaled seconds allows racing and switches off every lit
        /// lamp at once. Pausing stops this timer, because WaitForSeconds uses scaled time.
        /// </summary>
        IEnumerator Countdown()
        {
            semaforo.SetActive(true);
            yield return new WaitForSeconds(5f);
            IRDSStatistics.SetCanRace(true);
            for (int i = 0; i < tlightsOn.Length; i++)
            {
                tlightsOn[i].SetActive(false);
            }
        }
        /// <summary>
        /// Replaces only the camera's z roll and keeps x and y. A filtered x of 0.25 gives a roll
        /// of -10°. LateUpdate runs after every Update in the frame, so this roll overrides any set
        /// earlier in that frame.
        /// </summary>
        private void LateUpdate()
        {
            if (isTilt)
                maincam.transform.eulerAngles = new Vector3(maincam.transform.eulerAngles.x, maincam.transform.eulerAngles.y, -LowPassAccelerometer().x * 40f);
        }
        /// <summary>
        /// The qualifying DRS notice appears 8 s into the session, and disableAlaMobileText hides
        /// it 5 s later.
        /// </summary>
        IEnumerator AlaMobileQualiEnabledMsg()
        {
            yield return new WaitForSeconds(8f);
            dcbd.PlayForward();
            alaMobileLabel.SetActive(true);
            StartCoroutine(disableAlaMobileText());
        }
        /// <summary>
        /// Rebinds every per-car reference, including the four wheels by child name, from the
        /// current targetCar. OnCurrentCarChanged sets targetCar before calling this.
        /// </summary>
        public void GetAllDataCar()
        {
            targetSpeed = targetCar.gameObject.GetComponent<IRDSCarControllInput>();
            targetCam = FindObjectOfType<IRDSCarCamera>();
            stGUI = FindObjectOfType<IRDSManager>();
            RL = targetCar.transform.Find("WheelRL1").GetComponent<IRDSWheel>();
            RR = targetCar.transform.Find("WheelRR2").GetComponent<IRDSWheel>();
            FL = targetCar.transform.Find("WheelFL4").GetComponent<IRDSWheel>();
            FR = targetCar.transform.Find("WheelFR3").GetComponent<IRDSWheel>();
            dl = targetCar.GetComponent<damageLogic>();
        }
        /// <summary>
        /// Cycles 0 → 1 → 2 → 0. View 0 shows the full car model, and views 1 and 2 show the half
        /// car with driver and steering wheel. The camera then advances its own view, and engine
        /// audio is retuned to the new distance.
        /// </summary>
        public void onCamChange()
        {
            if (favouriteCam < 2)
                favouriteCam++;
            else
                favouriteCam = 0;
            if (favouriteCam == 0)
            {
                steeringWheel.SetActive(false);
                driverScaled.SetActive(false);
                halfCar.SetActive(false);
                fullCar.SetActive(true);
            }
            else
            {
                driverScaled.SetActive(true);
                steeringWheel.SetActive(true);
                halfCar.SetActive(true);
                fullCar.SetActive(false);
            }
            targetCam.changeView();
            targetCar.GetComponent<EngineAudio>().onCamChanged(targetCam.distance);
            Debug.Log("favouriteCam " + favouriteCam);
        }
        /// <summary>
        /// Saves the camera choice, hides the active HUD children and marks them, then freezes
        /// scaled time and mutes audio. In time-attack mode (raceMode 3), a best lap over 40 s
        /// replaces the stored track record under "&lt;trackNumber&gt;lap" when it is faster, and a
        /// stored 0 counts as 99999. Example: track 4 and 83.2 s against a stored 85 s saves 83.2
        /// and submits it.
        /// </summary>
        public void onPause()
        {
            PlayerPrefs.SetInt("favCam", favouriteCam);
            pauseUI.SetActive(true);
            for (int i = 0; i < theseChildren.Length; i++)
            {
                if (theseChildren[i].activeInHierarchy)
                {
                    theseChildren[i].SetActive(false);
                    childPrevState[i] = 1;
                }

            }
            Time.timeScale = 0f;
            AudioListener.volume = 0;

            if (MenuUIAnimator.raceMode == 3)
            {
                Debug.Log("Here is my fastest Lap " + IRDSStatistics.CurrentCar.fastestLapTime + " " + MenuUIAnimator.trackNumber.ToString() + "lap");
                if (IRDSStatistics.CurrentCar.fastestLapTime > 40)
                {
                    float myPrefs = PlayerPrefs.GetFloat(MenuUIAnimator.trackNumber.ToString() + "lap");
                    if (myPrefs == 0)
                    {
                        myPrefs = 99999;
                    }
                    if (IRDSStatistics.CurrentCar.fastestLapTime < myPrefs)
                    {
                        PlayerPrefs.SetFloat(MenuUIAnimator.trackNumber.ToString() + "lap", IRDSStatistics.CurrentCar.fastestLapTime);
                        setFastestLap(IRDSStatistics.CurrentCar.fastestLapTime);
                    }
                }
            }
        }
        /// <summary>
        /// Submits CurrentCar.fastestLapTime in whole milliseconds to the leaderboard for the
        /// current track; 83.456 s becomes 83456.
        /// </summary>
        public void setFastestLap(float time)
        {
            Debug.Log("It should report a time of " + IRDSStatistics.CurrentCar.fastestLapTime + "to leaderboard " + levelCorr[MenuUIAnimator.trackNumber]);
            Singleton<GooglePlayManager>.Instance.SubmitScore(MenuUIAnimator.leaderboardsSt[MenuUIAnimator.trackNumber], (long)(IRDSStatistics.CurrentCar.fastestLapTime * 1000f));
        }
        /// <summary>
        /// Reactivates only the children onPause hid and resets every flag to 0, so a later pause
        /// starts from a clean record. Time and audio then return to normal.
        /// </summary>
        public void onResume()
        {
            AudioListener.volume = 1f;
            pauseUI.SetActive(false);
            for (int i = 0; i < theseChildren.Length; i++)
            {
                if (childPrevState[i] == 1)
                    theseChildren[i].SetActive(true);
                childPrevState[i] = 0;
            }

            Time.timeScale = 1f;
        }

        IEnumerator disableAlaMobileText()
        {
            yield return new WaitForSeconds(5f);
            alaMobileLabel.SetActive(false);
        }

        /// <summary>
        /// A lap event whose best time falls under 40 s is accepted only once, through lapZero.
        /// Every later one restores prevFastest, sets the lap counter back to scaledLap, re-allows
        /// racing and returns before any label changes. Example: a 35 s lap after a real 90 s lap
        /// puts 90 s back as best and undoes the lap increment.
        /// </summary>
        public void OnLapChange(int lap)
        {
            if (IRDSStatistics.CurrentCar.GetFastestLapTime() < 40f)
            {
                if (!lapZero)
                {
                    IRDSStatistics.CurrentCar.fastestLapTime = prevFastest;
                    IRDSStatistics.CurrentCar.SetLap(scaledLap);
                    IRDSStatistics.SetCanRace(true);
                    scaledLap = IRDSStatistics.CurrentCar.GetLap();
                    return;
                }
                else
                    lapZero = false;
            }
            scaledLap = IRDSStatistics.CurrentCar.GetLap();
            // DRS detectors and the DRS notice switch on when the race reaches lap 2; qualifying
            // enabled them in Start.
            if (lap == 2 && !isQuali)
            {
                dcbd.PlayForward();
                for (int i = 0; i < drsDetectors.Length; i++)
                {
                    drsDetectors[i].SetActive(true);
                }
                alaMobileLabel.SetActive(true);
                StartCoroutine(disableAlaMobileText());
            }

            // Only the first accepted lap event sets every driver's start time to now.
            if (isFirstLap)
            {
                foreach (IRDSCarControllerAI driver in IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.GetAllDriversList())
                {
                    driver.SetStartTime(Time.time);
                }
            }
            isFirstLap = false;

            // Builds text such as "Lap 3/10". Qualifying then replaces it with "Quali 3/10", and
            // time attack with "FP 3", which carries no total.
            if (useTotalLap)
                playerLap.text = "Lap " + lap.ToString() + totalLapSeparator + IRDSStatistics.totalLaps;
            else
                playerLap.text = "Lap " + lap.ToString();
            if (isQuali)
                playerLap.text = "Quali " + lap.ToString() + totalLapSeparator + IRDSStatistics.totalLaps;
            if (MenuUIAnimator.raceMode == 3)
                playerLap.text = "FP " + lap.ToString();
            // The last-lap label changes only when the elapsed time exceeds 40 s. lastLapF copies
            // it before the zero placeholder swap, so the final panel can show "00:00:00".
            if (IRDSStatistics.CurrentCar.GetEllapsedTime() > 40)
                lastLap.text = IRDSStatistics.CurrentCar.GetEllapsedTimeString();
            lastLapF.text = lastLap.text;
            if (lastLap.text == "00:00:00")
                lastLap.text = "--.--.--";
            bestLapF.text = IRDSStatistics.CurrentCar.GetFastestLapTimeString();
            mylaps = lap;
            // Stored so that a later rejected lap can restore this best time.
            prevFastest = IRDSStatistics.CurrentCar.GetFastestLapTime();

        }

        /// <summary>
        /// OnEnable runs before Start, so the isQuali check inside GetDelegatesReferences sees the
        /// value isQuali has at that moment, not the one Start assigns.
        /// </summary>
        void OnEnable()
        {
            GetDelegatesReferences();
        }

        void OnDisable()
        {
            RemoveDelegatesReferences();
        }

        void GetDelegatesReferences()
        {

            if (IRDSMonobehaviorSingleton<IRDSStatistics>.Instance != null)
            {
                IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.onCurrentCarChanged += OnCurrentCarChanged;
            }
            IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.onCurrentCarLapCompleted += OnLapChange;
            if (!isQuali)
                IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.onCurrentCarPositionChange += OnPlayerPositionChange;
        }

        /// <summary>
        /// Returns early if the statistics singleton is already gone when this object is disabled,
        /// such as during scene teardown.
        /// </summary>
        void RemoveDelegatesReferences()
        {
            if (IRDSMonobehaviorSingleton<IRDSStatistics>.Instance == null)
            {
                return;
            }
            IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.onCurrentCarChanged -= OnCurrentCarChanged;
            IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.onCurrentCarLapCompleted -= OnLapChange;
            if (!isQuali)
                IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.onCurrentCarPositionChange -= OnPlayerPositionChange;
        }
        /// <summary>
        /// Shows "3/20" style text when useTotalDrivers is set. mypos is stored zero-based, so
        /// position 3 becomes 2, which is the index used into localCarList, positionObj and the
        /// result arrays.
        /// </summary>
        void OnPlayerPositionChange(int position)
        {
            if (useTotalDrivers)
                playerPosition.text = position.ToString() + totalDriversSeparator + IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.GetAllDriversList().Count.ToString();
            else
                playerPosition.text = position.ToString();
            mypos = position - 1;
        }
        /// <summary>
        /// Reached when the statistics singleton switches the current car; it rebinds all per-car
        /// references through GetAllDataCar.
        /// </summary>
        void OnCurrentCarChanged()
        {
            targetCar = IRDSStatistics.CurrentCar.GetComponent<IRDSDrivetrain>();
            targetSpeed = targetCar.gameObject.GetComponent<IRDSCarControllInput>();
            GetAllDataCar();
        }

        /// <summary>
        /// usura is a 0-100 health percentage. Above 50 the colour fades from green to yellow; at
        /// or below 50 it fades from yellow to red. For example, 75 gives (0.5, 1, 0) and 20 gives
        /// (1, 0.4, 0). A tyre below 30 outside qualifying triggers radio call 0 once, tracked by
        /// alreadySaid[0].
        /// </summary>
        void changeTireColor(float usura, UISprite gomma, bool isATire)
        {
            usura = Mathf.Clamp(usura, 0, 100);
            if (usura > 50)
                gomma.color = new Color((50 - (usura - 50)) / 50, 1, 0);
            if (usura <= 50)
                gomma.color = new Color(1, (usura * 2) / 100, 0);

            if (usura < 30 && isATire && !alreadySaid[0] && !isQuali)
            {
                teamRadioBox(0);
                alreadySaid[0] = true;
            }
        }

        #region TeamRadio

        /// <summary>
        /// Only one call can wait at a time: a call that arrives during playback replaces any
        /// earlier held call. waitToStartCall sizes the widget and the wait by the playing clip.
        /// Reasons outside 0 to 3 do nothing.
        /// </summary>
        public void teamRadioBox(int reason)
        {
            Debug.Log(reason);
            actualCall = reason;
            // Every case does the same thing with its own index: play calls[reason] now, or park
            // the reason and wait for the line to free up.
            switch (reason)
            {
                case 0:
                    if (!inCall)
                    {
                        pitAudio.clip = calls[0];
                        StartCoroutine(waitToStartCall());
                        alreadySaid[0] = true;
                    }
                    else
                    {
                        holdingCall = 0;
                        StartCoroutine(forwardSecondCall());
                    }
                    break;
                case 1:
                    if (!inCall)
                    {
                        pitAudio.clip = calls[1];
                        StartCoroutine(waitToStartCall());
                        alreadySaid[1] = true;
                    }
                    else
                    {
                        holdingCall = 1;
                        StartCoroutine(forwardSecondCall());
                    }
                    break;
                case 2:
                    if (!inCall)
                    {
                        pitAudio.clip = calls[2];
                        StartCoroutine(waitToStartCall());
                        alreadySaid[2] = true;
                    }
                    else
                    {
                        StartCoroutine(forwardSecondCall());
                        holdingCall = 2;
                    }
                    break;
                case 3:
                    if (!inCall)
                    {
                        pitAudio.clip = calls[3];
                        StartCoroutine(waitToStartCall());
                        alreadySaid[3] = true;
                    }
                    else
                    {
                        StartCoroutine(forwardSecondCall());
                        holdingCall = 3;
                    }
                    break;
            }
        }

        /// <summary>
        /// Polls every 0.1 s while a call plays. It reads holdingCall only once the line is free,
        /// so it plays whichever reason was parked last.
        /// </summary>
        IEnumerator forwardSecondCall()
        {
            while (inCall)
            {
                yield return new WaitForSeconds(0.1f);
            }
            teamRadioBox(holdingCall);
        }
        /// <summary>
        /// Keeps inCall true for 1 s of lead-in, the clip, and 1 s more. The widget's tween
        /// duration of clip length + 2 matches this, so a 4 s clip shows the widget for 6 s.
        /// </summary>
        IEnumerator waitToStartCall()
        {
            inCall = true;
            teamRadioWidget.gameObject.SetActive(true);
            teamRadioWidget.enabled = true;
            teamRadioWidget.duration = pitAudio.clip.length + 2;
            yield return new WaitForSeconds(1f);
            Debug.Log(actualCall);
            pitAudio.Play();
            yield return new WaitForSeconds(pitAudio.clip.length + 1f);
            inCall = false;
        }



        #endregion

        /// <summary>
        /// Losing a wheel marks it red, then ends a race as a DNF or ends qualifying early.
        /// </summary>
        void hasLostThisTire(UISprite gomma)
        {
            gomma.color = Color.red;
            if (!isQuali)
                prepareFinalStandings(true);
            else
                AbortQuali();
        }
        /// <summary>
        /// Waits 5 scaled seconds so the finish state stays visible, then shows the loading symbol
        /// and loads RaceResults, or TimeAttackResults in time attack. It yields each frame until
        /// the load completes.
        /// </summary>
        IEnumerator LoadAsyncRaceResult()
        {
            PlayerPrefs.SetInt("favCam", favouriteCam);
            yield return new WaitForSeconds(5);
            loadSimb.SetActive(true);
            AsyncOperation asyncLoad;
            if (MenuUIAnimator.raceMode != 3)
                asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("RaceResults");
            else
                asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("TimeAttackResults");

            while (!asyncLoad.isDone)
            {
                yield return null;
            }
        }
        /// <summary>
        /// Same flow as LoadAsyncRaceResult, but for the qualifying results scene.
        /// </summary>
        IEnumerator LoadAsyncQualiResult()
        {
            PlayerPrefs.SetInt("favCam", favouriteCam);
            yield return new WaitForSeconds(5);
            loadSimb.SetActive(true);
            AsyncOperation asyncLoad = null;
            if (MenuUIAnimator.raceMode != 3)
                asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("QualiResults");
            else
                asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("TimeAttackResults");

            while (!asyncLoad.isDone)
            {
                yield return null;
            }
        }
        /// <summary>
        /// Skipped when the player is last, meaning no car behind. The gap is shown to two
        /// decimals, so 1.236 becomes "1.24". The colour's alpha is forced to 1 so the marker is
        /// always opaque.
        /// </summary>
        public void onShowGapWithNext(float interTime, IRDSCarControllerAI otherCar, Color col)
        {
            if (mypos + 1 != HandleGraphicsQuality.rivalsNumber && !isQuali)
            {
                posAfter.text = otherCar.racePosition.ToString();
                nameAfter.text = customNames[int.Parse(otherCar.driverName)];
                gapAfter.text = string.Format("{0:0.00}", interTime);
                col.a = 1f;
                colorAfter.color = col;
                driverAfterMeAn.PlayForward();
            }
        }
        /// <summary>
        /// Skipped when the player leads, since mypos 0 means no car ahead.
        /// </summary>
        public void onShowGapWithPrev(float interTime, IRDSCarControllerAI otherCar, Color col)
        {
            if (mypos + 1 != 1 && !isQuali)
            {
                posBefore.text = otherCar.racePosition.ToString();
                nameBefore.text = customNames[int.Parse(otherCar.driverName)];
                gapBefore.text = string.Format("{0:0.00}", interTime);
                col.a = 1f;
                colorBefore.color = col;
                driverBeforeMeAn.PlayForward();
            }
        }
        /// <summary>
        /// Only the icon colour changes here; drsOff is set once in Start, and drsEnabled is not
        /// applied anywhere in this class.
        /// </summary>
        public void onDrsCanBeEnabled()
        {
            drsIcon.color = drsCanEnable;
        }
        #region Drs
        #endregion
        /// <summary>
        /// Front tyre health is 100 - temp / totalRange × 100, and rear health uses × 600. With
        /// totalRange 0.605, a front temperature of 0.3025 gives 50 (yellow), and a rear
        /// temperature of 0.0605 gives 40.
        /// </summary>
        void Update()
        {
            if (!wheelFlew[1])
                changeTireColor((100 - FL.GetTyreTemp() / totalRange * 100f), radFL, true);
            else
            {
                if (!IRDSStatistics.CurrentCar.GetEndRace())
                    hasLostThisTire(radFL);
            }
            if (!wheelFlew[0])
                changeTireColor((100 - FR.GetTyreTemp() / totalRange * 100f), radFR, true);
            else
            {
                if (!IRDSStatistics.CurrentCar.GetEndRace())
                    hasLostThisTire(radFR);
            }
            if (!wheelFlew[3])
                changeTireColor((100 - RL.GetTyreTemp() / totalRange * 600f), radRL, true);
            else
            {
                if (!IRDSStatistics.CurrentCar.GetEndRace())
                    hasLostThisTire(radRL);
            }
            if (!wheelFlew[2])
                changeTireColor((100 - RR.GetTyreTemp() / totalRange * 600f), radRR, true);
            else
            {
                if (!IRDSStatistics.CurrentCar.GetEndRace())
                    hasLostThisTire(radRR);
            }

            // Wing damage from 0 to 1 becomes health from 100 to 0, so 0.3 damage shows 70. Wings
            // pass false, so they never trigger the tyre radio call.
            changeTireColor((100 - dl.frontWingDamage * 100f), fWing, false);
            changeTireColor((100 - dl.rearWingDamage * 100f), rWIng, false);

            switch (RacePhase)
            {
                case 2:
                    // Phase 2 runs exactly once. It shows an ad and stops the chase camera, then
                    // either builds race standings or saves the qualifying best under the
                    // mode-specific key, hides the HUD and loads the qualifying results.
                    AndroidAdMob.Client.ShowInterstitialAd();
                    mainCamOb.enabled = false;
                    if (!isQuali)
                    {
                        prepareFinalStandings(playerDNF);
                    }
                    else
                    {
                        if (!isChampionship)
                            PlayerPrefs.SetFloat("qualiTime", IRDSStatistics.CurrentCar.fastestLapTime);
                        else
                            PlayerPrefs.SetFloat("qualiTimeChamp", IRDSStatistics.CurrentCar.fastestLapTime);
                        for (int i = 0; i < transform.childCount; i++)
                        {
                            transform.GetChild(i).gameObject.SetActive(false);
                        }
                        if (!startedLoading)
                        {
                            StartCoroutine(LoadAsyncQualiResult());
                            startedLoading = true;
                        }
                    }
                    RacePhase = 3;
                    break;

                case 1:
                    // The finish is detected here. The damage logic is turned off, the full car
                    // shown, the end-only items hidden and the lap decorations whitened. The phase
                    // then advances, so the results step runs on the next frame, while the
                    // readouts below still update this frame.
                    if (IRDSStatistics.CurrentCar.GetEndRace())
                    {
                        // The implicit bool is Unity's check that the component exists and has not
                        // been destroyed.
                        if (myCarMod.GetComponent<damageLogic>())
                        {
                            myCarMod.GetComponent<damageLogic>().enabled = false;
                        }
                        fullCar.SetActive(true);
                        halfCar.SetActive(false);
                        playerLap.text = "Finish";
                        for (int i = 0; i < ItemsToDisableOnEnd.Length; i++)
                        {
                            ItemsToDisableOnEnd[i].SetActive(false);
                        }
                        for (int i = 0; i < lapDecos.Length; i++)
                        {
                            lapDecos[i].GetComponent<UISprite>().color = Color.white;
                        }
                        RacePhase++;
                    }
                    if (IRDSStatistics.canRace)
                    {
                        if (!setControlsInQuali && isQuali)
                        {
                            enableControlsInQuali();
                            setControlsInQuali = true;
                        }
                        currentLap.text = IRDSStatistics.CurrentCar.GetCurrentLapTimeString();
                    }
                    else
                        currentLap.text = "--.--.--";
                    //rpm, gear e velocità
                    rpmFill.value = ((targetCar.Rpm / maxRPM) * 0.853f) + 0.072f;
                    // Rounded, so the rpm label below is rewritten only when the whole-number
                    // value changes.
                    currentRPM = Mathf.RoundToInt(targetCar.Rpm);

                    // Both bars map 0 to max onto 0.072 to 0.925 of the slider. 7500 rpm gives
                    // 7500 / 15000 × 0.853 + 0.072 ≈ 0.499, and 25 psi gives the same.
                    turboFill.value = ((targetCar.turboAirPresure / maxPSI) * 0.853f) + 0.072f;

                    // CarSpeed is multiplied by 3.6 and then by speedConv, so a CarSpeed of 50
                    // shows 180, or 112 in mph.
                    currentSpeed = Mathf.RoundToInt((targetSpeed.CarSpeed) * 3.6f * speedConv);

                    // In tilt mode, layout 0's filter width and sensitivity are reapplied every
                    // frame, overriding the 0.6 set in Start.
                    if (isTilt)
                    {
                        float myAngle = 0.45f;
                        Debug.Log(myAngle);
                        imc.mobileControlsLayouts[0].LowPassKernelWidthInSeconds = 0.03f;
                        imc.mobileControlsLayouts[0].steerSensitivity = myAngle;
                    }
                    if (lastRPM != currentRPM)
                    {
                        lastRPM = currentRPM;
                        rpmText.text = lastRPM.ToString();
                    }
                    // Gear 0 shows R and gear 1 shows N; any higher gear shows one less, so gear 3
                    // displays "2".
                    if (lastGear != targetCar.gear)
                    {
                        lastGear = targetCar.gear;
                        switch (lastGear)
                        {
                            case (0):
                                gearText.text = "R";
                                break;
                            case (1):
                                gearText.text = "N";
                                break;
                            default:
                                gearText.text = (lastGear - 1).ToString();
                                break;
                        }
                    }
                    if (lastSpeed != currentSpeed)
                    {
                        lastSpeed = currentSpeed;
                        Speed.text = currentSpeed.ToString();
                    }
                    break;

            }
        }

        /// <summary>
        /// Copies name, best-lap string and lap count for every slot from localCarList. Penalties
        /// then reorder the arrays in this order: DNF or drive-through, disqualification,
        /// five-place loss. The arrays are saved under race or championship keys, and the player's
        /// position marker is shown. Every HUD child is hidden, the final panel shown unless DNF,
        /// and one results load started.
        /// </summary>
        public void prepareFinalStandings(bool playerDNF, bool playerDisqualified = false)
        {
            for (int i = 0; i < FinalOrder.Length; i++)
            {
                FinalOrder[i] = localCarList[i].driverName;
                FastestLaps[i] = localCarList[i].GetFastestLapTimeString();
                lapsCompleted[i] = localCarList[i].GetLap().ToString();
            }
            // A pending drive-through on the player's entry also puts the player last.
            if (playerDNF || localCarList[mypos].driveThroughPits)
            {
                playerPenalizedLast();
            }
            if(playerDisqualified)
            {
                playerPenalizedLast();
            }
            if (penaltyAfterRace)
            {
                playerLosesFivePlaces();
            }
            if (MenuUIAnimator.raceMode != 0)
            {
                PlayerPrefsX.SetStringArray("raceResult", FinalOrder);
                PlayerPrefsX.SetStringArray("fastestLaps", FastestLaps);
                PlayerPrefsX.SetStringArray("lapsCompleted", lapsCompleted);
            }
            else
            {
                PlayerPrefsX.SetStringArray("raceResultChamp", FinalOrder);
                PlayerPrefsX.SetStringArray("fastestLapsChamp", FastestLaps);
                PlayerPrefsX.SetStringArray("lapsCompletedChamp", lapsCompleted);
            }

            // Reads slot 4, so there must be at least five rivals or this line throws.
            Debug.Log("Ecco a te un bel tempo record " + FastestLaps[4]);
            // The penalty helpers never change mypos, so the marker shows the on-track position.
            positionObj[mypos].SetActive(true);
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            if (!playerDNF)
                finalUI.SetActive(true);
            if (!startedLoading)
            {
                StartCoroutine(LoadAsyncRaceResult());
                startedLoading = true;
            }
        }

        /// <summary>
        /// Example: slot 2 with the default target draws between 90.05 and 90.6 s. A draw of 90.3
        /// formats as "01:30:300".
        /// </summary>
        string generateATimes(int car)
        {
            string time = " ";
            float bestTime = targetTimes[0] + UnityEngine.Random.Range(pesiPilotiMin[car], pesiPilotiMax[car]);
            time = FormatTime(bestTime);
            return time;
        }

        /// <summary>
        /// Splits seconds into minutes, seconds and milliseconds: 83.456 gives 1, 23 and 83456 %
        /// 1000 = 456, shown as "01:23:456".
        /// </summary>
        string FormatTime(float time)
        {
            int intTime = (int)time;
            int minutes = intTime / 60;
            int seconds = intTime % 60;
            int fraction = (int)(time * 1000);
            fraction = fraction % 1000;
            string timeText = System.String.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, fraction);
            return timeText;
        }

        /// <summary>
        /// Saves the qualifying best as is, hides the HUD and starts the qualifying results load
        /// once.
        /// </summary>
        void AbortQuali()
        {
            if (!isChampionship)
                PlayerPrefs.SetFloat("qualiTime", IRDSStatistics.CurrentCar.fastestLapTime);
            else
                PlayerPrefs.SetFloat("qualiTimeChamp", IRDSStatistics.CurrentCar.fastestLapTime);
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            if (!startedLoading)
            {
                StartCoroutine(LoadAsyncQualiResult());
                startedLoading = true;
            }
        }

        /// <summary>
        /// With fewer than five cars behind, meaning mypos &gt; rivals - 6, the player goes last
        /// instead. Otherwise the player takes slot mypos + 5 and the next five cars each move up
        /// one. Example: 20 cars and mypos 2 shifts cars from slots 3-7 into 2-6, and the player
        /// lands in 7. Promoted cars are credited with full race laps, and any without a best lap
        /// get a generated one.
        /// </summary>
        void playerLosesFivePlaces()
        {
            if (mypos > HandleGraphicsQuality.rivalsNumber - 6)
            {
                playerPenalizedLast();
            }
            else
            {
                FinalOrder[mypos + 5] = localCarList[mypos].driverName;
                FastestLaps[mypos + 5] = localCarList[mypos].GetFastestLapTimeString();
                lapsCompleted[mypos + 5] = localCarList[mypos].GetLap().ToString();
                for (int i = mypos; i < mypos + 5; i++)
                {
                    FinalOrder[i] = localCarList[i + 1].driverName;
                    if (localCarList[i + 1].GetFastestLapTime() > 0)
                        FastestLaps[i] = localCarList[i + 1].GetFastestLapTimeString();
                    else
                        FastestLaps[i] = generateATimes(i);
                    lapsCompleted[i] = IRDSStatistics.totalLaps.ToString();
                }
            }
        }

        /// <summary>
        /// The implicit bool skips the call when the banner was never created or has been
        /// destroyed.
        /// </summary>
        public void disableWrongWayAlert()
        {
            if(wwayOb)
            {
                wwayOb.SetActive(false);
            }
        }

        /// <summary>
        /// The wrong-way path goes through GiveUp(true), then prepareFinalStandings(true), which
        /// calls this again with the default false. That second call reaches setPlayerLastInRace,
        /// so the recursion stops after one round. In qualifying, the end-only items are hidden and
        /// the session is aborted.
        /// </summary>
        public void playerPenalizedLast(bool wasGoingWrongWay = false)
        {
            if(!isQuali)
            {
                if(!wasGoingWrongWay)
                {
                    setPlayerLastInRace();
                }
                else
                {
                    GiveUp(true);
                }
            }
            else
            {
                for (int i = 0; i < ItemsToDisableOnEnd.Length; i++)
                {
                    ItemsToDisableOnEnd[i].SetActive(false);
                }
                AbortQuali();
            }
        }

        /// <summary>
        /// The player's data goes into the last slot. Cars ahead keep their slots but are credited
        /// with full laps, plus generated times where none exist. Cars behind shift up one slot
        /// each. Example: 20 cars and mypos 5 moves cars 6-19 into slots 5-18, with the player at
        /// 19.
        /// </summary>
        void setPlayerLastInRace()
        {
            for (int i = 0; i < ItemsToDisableOnEnd.Length; i++)
            {
                ItemsToDisableOnEnd[i].SetActive(false);
            }
            FinalOrder[FinalOrder.Length - 1] = localCarList[mypos].driverName;
            FastestLaps[FinalOrder.Length - 1] = localCarList[mypos].GetFastestLapTimeString();
            lapsCompleted[FinalOrder.Length - 1] = localCarList[mypos].GetLap().ToString();
            for (int i = 0; i < mypos; i++)
            {
                lapsCompleted[i] = IRDSStatistics.totalLaps.ToString();
                if (localCarList[i].GetFastestLapTime() == 0)
                    FastestLaps[i] = generateATimes(i);
            }
            for (int i = mypos; i < FinalOrder.Length - 1; i++)
            {
                FinalOrder[i] = localCarList[i + 1].driverName;
                if (localCarList[i + 1].GetFastestLapTime() > 0)
                    FastestLaps[i] = localCarList[i + 1].GetFastestLapTimeString();
                else
                    FastestLaps[i] = generateATimes(i);
                lapsCompleted[i] = IRDSStatistics.totalLaps.ToString();
            }
        }

        /// <summary>
        /// Applied a frame later by waitForCamChange: 1 steps the view once and 2 steps it twice, a
        /// frame apart. Any other value leaves the default view. Both paths assume favouriteCam
        /// starts at 0.
        /// </summary>
        public void selFavCam(int which)
        {
            StartCoroutine(waitForCamChange(which));
        }

        IEnumerator waitForCamChange(int which)
        {
            yield return new WaitForSeconds(0f);
            Debug.Log("COmingIN with " + which);
            if (which == 1)
            {
                onCamChange();
                favouriteCam = 1;
            }
            if (which == 2)
            {
                onCamChange();
                yield return new WaitForSeconds(0f);
                onCamChange();
                favouriteCam = 2;
            }
        }

        /// <summary>
        /// Each pit button updates this HUD's wear scale and the car modifier's tyre range, then
        /// closes the pit window. The grip values include any race-length scaling from Start.
        /// </summary>
        public void onChoseMegaSoft()
        {
            setTireRange("TireMegaSoft");
            myCarMod.setTireRange("TireMegaSoft");
            pitWindow.SetActive(false);
        }
        public void onChosePlusSoft()
        {
            setTireRange("TirePlusSoft");
            myCarMod.setTireRange("TirePlusSoft");
            pitWindow.SetActive(false);
        }
        public void onChoseSoft()
        {

            setTireRange("TireSoft");
            myCarMod.setTireRange("TireSoft");
            pitWindow.SetActive(false);
        }
        public void onChoseMedium()
        {

            setTireRange("TireMedium");
            myCarMod.setTireRange("TireMedium");
            pitWindow.SetActive(false);
        }
        public void onChoseHard()
        {
            setTireRange("TireHard");
            myCarMod.setTireRange("TireHard");
            pitWindow.SetActive(false);
        }
        /// <summary>
        /// Expects "Lap n/total". Splitting at "/" and dropping the first four characters turns
        /// "Lap 5/10" into "Lap 4/10". A label without "/" or with a number not at character four
        /// throws.
        /// </summary>
        public void onSubtractLap()
        {
            string lapNow = playerLap.text;
            string[] qua = lapNow.Split('/');
            qua[0] = qua[0].Remove(0, 4);
            Debug.Log(qua[0]);
            playerLap.text = "Lap " + (int.Parse(qua[0]) - 1) + "/" + qua[1];
        }

        /// <summary>
        /// Opens the control picker from the pause screen and highlights the label for the current
        /// mode.
        /// </summary>
        public void openControlUI()
        {
            pauseUI.SetActive(false);
            controlUI.SetActive(true);

            if (isTilt)
            {
                lapelTilt.SetActive(true);
                labelTap.SetActive(false);
            }
            else
            {
                lapelTilt.SetActive(false);
                labelTap.SetActive(true);
            }
        }

        /// <summary>
        /// Control 2 activates the third layout under MobileControlManager and control 1 the
        /// second; control 0 changes no layout objects. The car is then set to mobile input with
        /// the matching layout index, and its inputs are cleared and rebuilt.
        /// </summary>
        private void enableControlsInQuali()
        {
            if (PlayerPrefs.GetInt("actualControl") == 2)
            {
                GameObject.Find("MobileControlManager").transform.GetChild(0).GetChild(2).gameObject.SetActive(true);
                GameObject.Find("MobileControlManager").transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                GameObject.Find("MobileControlManager").transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                Debug.Log("PASSATO DA QUI MA NULLA");
            }
            if (PlayerPrefs.GetInt("actualControl") == 1)
            {
                GameObject.Find("MobileControlManager").transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
                GameObject.Find("MobileControlManager").transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                GameObject.Find("MobileControlManager").transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
                Debug.Log("PASSATO DA QUI MA NON DOVREBBE");
            }
            IRDSPlayerControls myVehicleControls = IRDSStatistics.CurrentCar.GetComponent<IRDSPlayerControls>();
            myVehicleControls.controlType = IRDSPlayerControls.ControlType.mobile;

            if (!PlayerPrefs.HasKey("actualControl") || PlayerPrefs.GetInt("actualControl") == 0)
                myVehicleControls.mobileControlSelected = 0;
            else if (PlayerPrefs.GetInt("actualControl") == 1)
                myVehicleControls.mobileControlSelected = 1;
            else if (PlayerPrefs.GetInt("actualControl") == 2)
                myVehicleControls.mobileControlSelected = 2;

            myVehicleControls.ClearCurrentMobileInput();
            myVehicleControls.InitializeInputs();
            setComQuali = true;
        }

        /// <summary>
        /// Tops the queue up to filterLength, so LowPassAccelerometer's one-in, one-out step keeps
        /// a full window even if tilt was off at Start. Layout 0 is written both to the level-load
        /// player settings and to the car's controls.
        /// </summary>
        public void onSetTilt()
        {
            isTilt = true;
            while (filterDataQueue.Count < filterLength)
                filterDataQueue.Enqueue(Input.acceleration);
            analogCont.SetActive(false);
            tiltCont.SetActive(true);
            touchCont.SetActive(false);
            lapelTilt.SetActive(true);
            labelTap.SetActive(false);
            pauseUI.SetActive(true);
            controlUI.SetActive(false);
            llv.otherPlayers[0].controlAsigments.mobileControlSelected = 0;
            myCarMod.GetComponent<IRDSCarControllerAI>().SetPlayerSettings(llv.otherPlayers[0]);
            myCarMod.GetComponent<IRDSPlayerControls>().mobileControlSelected = 0;
        }
        /// <summary>
        /// Clears any input from the previous layout, then selects layout 1 in both the level-load
        /// settings and the car's controls.
        /// </summary>
        public void onSetTap()
        {
            isTilt = false;
            analogCont.SetActive(false);
            tiltCont.SetActive(false);
            touchCont.SetActive(true);
            lapelTilt.SetActive(false);
            labelTap.SetActive(true);
            pauseUI.SetActive(true);
            controlUI.SetActive(false);
            myCarMod.GetComponent<IRDSPlayerControls>().ClearCurrentMobileInput();
            llv.otherPlayers[0].controlAsigments.mobileControlSelected = 1;
            myCarMod.GetComponent<IRDSCarControllerAI>().SetPlayerSettings(llv.otherPlayers[0]);
            myCarMod.GetComponent<IRDSPlayerControls>().mobileControlSelected = 1;
        }

        /// <summary>
        /// Selects layout 2 the same way; the tap label is reused for analog mode.
        /// </summary>
        public void onSetAnalog()
        {
            isTilt = false;
            analogCont.SetActive(true);
            tiltCont.SetActive(false);
            touchCont.SetActive(false);
            lapelTilt.SetActive(false);
            labelTap.SetActive(true);
            pauseUI.SetActive(true);
            controlUI.SetActive(false);
            myCarMod.GetComponent<IRDSPlayerControls>().ClearCurrentMobileInput();
            llv.otherPlayers[0].controlAsigments.mobileControlSelected = 2;
            myCarMod.GetComponent<IRDSCarControllerAI>().SetPlayerSettings(llv.otherPlayers[0]);
            myCarMod.GetComponent<IRDSPlayerControls>().mobileControlSelected = 2;
        }
        #region secondarysceneFuncs
        /// <summary>
        /// Time.timeScale and AudioListener.volume are global and persist across scene loads, so a
        /// paused game must reset them to 1.
        /// </summary>
        public void toMainMenu()
        {
            AndroidAdMob.Client.ShowInterstitialAd();
            // Time attack goes straight to its results scene. Other modes route through the
            // loading scene after destroying the track object. LoadScene finishes at the end of
            // the frame, so the resets below still apply before the next scene runs.
            if (MenuUIAnimator.raceMode != 3)
            {
                MenuUIAnimator.sceneToLoad = "MainMenu";
                Destroy(GameObject.Find("3DTRACK"));
                UnityEngine.SceneManagement.SceneManager.LoadScene("loadingScene");
            }
            else
                UnityEngine.SceneManagement.SceneManager.LoadScene("TimeAttackResults");
            Time.timeScale = 1f;
            AudioListener.volume = 1f;
        }
        /// <summary>
        /// Reloads the current scene through the loading scene, with time and audio restored first.
        /// </summary>
        public void ResetRace()
        {
            AndroidAdMob.Client.ShowInterstitialAd();
            Destroy(GameObject.Find("3DTRACK"));
            Time.timeScale = 1f;
            AudioListener.volume = 1f;
            MenuUIAnimator.sceneToLoad = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            UnityEngine.SceneManagement.SceneManager.LoadScene("loadingScene");
        }
        #endregion

        /// <summary>
        /// A disqualification skips the unpause and goes straight to DNF standings. Other modes
        /// unpause, then end a race as DNF or abort qualifying. Time attack unpauses and loads its
        /// results directly.
        /// </summary>
        public void GiveUp(bool isDisqualified = false)
        {
            AndroidAdMob.Client.ShowInterstitialAd();
            if(isDisqualified)
            {
                prepareFinalStandings(true);
            }
            else if (MenuUIAnimator.raceMode != 3)
            {
                pauseUI.SetActive(false);
                Time.timeScale = 1f;
                AudioListener.volume = 1f;
                if (!isQuali)
                {
                    prepareFinalStandings(true);
                }
                else
                    AbortQuali();
            }
            else
            {
                Time.timeScale = 1f;
                AudioListener.volume = 1f;
                UnityEngine.SceneManagement.SceneManager.LoadScene("TimeAttackResults");
            }
        }
        /// <summary>
        /// Moving average of the last filterLength readings; a filterLength of 0 or less returns
        /// the raw value. Example: nine zero x-samples plus a new 0.5 give 0.05. The divide assumes
        /// the queue holds exactly filterLength samples, which Start or onSetTilt guarantee.
        /// </summary>
        Vector3 LowPassAccelerometer()
        {
            if (filterLength <= 0)
                return Input.acceleration;
            filterDataQueue.Enqueue(Input.acceleration);
            filterDataQueue.Dequeue();
            Vector3 aver = Vector3.zero;
            foreach (Vector3 vector in filterDataQueue)
                aver += vector;
            aver /= filterLength;
            return aver;
        }
    }
}
#endregion
