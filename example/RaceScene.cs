/*
 * Build creates every object in a fixed order: the prefabs, the manager with its camera and eight
 * centre waypoints, the mobile-control layouts, the map camera, the track's triggers, the HUD, and
 * last one car per HandleGraphicsQuality.rivalsNumber, the first being the player. The order
 * matters: BuildHud finds MobileControlManager by name, the lap label needs totalLaps, and every
 * car's damageLogic takes the driveThrough tween that BuildHud makes. Once built, Pass and Bump
 * move cars for a frame through EngineLoop.RunFrame and park them again, while ShowGaps and
 * DetectDrs read racePosition and each car's progress to call the HUD.
 */
using System.Collections.Generic;
using IRDS.UI;
using UnityEngine;

// The host's part: builds in code the race scene that the game's scripts expect (there are no scene files here)
// and registers the prefabs that Resources.Load asks for. Set the menu's choices and PlayerPrefs first.
public class RaceScene
{
	public odometerHandler hud;
	public GameObject uiRoot, track, mapCam;
	public carModifier player;
	public List<carModifier> cars = new List<carModifier>();
	/// <summary>
	/// Each trigger differs only in z, tag, layer and parent. A car touches one when its position
	/// is set onto it for a frame, as Pass and the race loop do.
	/// </summary>
	public BoxCollider sectorOne, lapHalf, lapLine, drsZone, pitEntrance, pitExit, brakeZone, lookAheadIn, lookAheadOut;
	public UILabel[] pitLabels;
	public TweenScale driveThrough;

	/// <summary>
	/// With a null parent the node is a scene root. SetParent with false keeps its zero local
	/// position under the parent. A node made with active false keeps itself and everything added
	/// below it inactive until it is switched on, which BuildCar and the hidden HUD panels rely on.
	/// </summary>
	public static GameObject Node(GameObject parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Each component gets a child node of its own with the given name, so later lookups by path
	/// find it under that name.
	/// </summary>
	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Node(parent, name).AddComponent<T>();
	}

	public static RaceScene Build()
	{
		EngineLoop.Reset();
		var s = new RaceScene();
		s.RegisterPrefabs();
		GameObject manager = Node(null, "IRDSManager");
		manager.AddComponent<IRDSManager>();
		manager.AddComponent<IRDSStatistics>();
		var cam = Add<IRDSCarCamera>(manager, "Main_Camera");
		cam.viewDistances = new float[] { 6f, 0.4f, 0.1f };
		cam.gameObject.AddComponent<SmoothFollow>().distance = 6f;
		Add<MeshRenderer>(Node(manager, "RaceTrackPositionsRollingStart"), "Waypoint_0");
		GameObject centre = Node(manager, "TrackCenter");
		// Eight centre waypoints sit 100 apart along z, from 0 to 700.
		for (int i = 0; i < 8; i++) Node(centre, "Waypoint" + i).transform.position = new Vector3(0, 0, 100 * i);
		Node(null, "LevelLoad").AddComponent<IRDSLevelLoadVariables>();
		GameObject controls = Node(null, "MobileControlManager");
		controls.AddComponent<IRDSUIMobileControls>();
		GameObject layouts = Node(controls, "Layouts");
		// The layouts are New Layout1 to New Layout3. BuildHud takes child 0 as the tilt container
		// and child 1 as the touch one.
		for (int i = 1; i <= 3; i++) Node(layouts, "New Layout" + i);
		s.mapCam = Node(null, "MapCamera");
		// createTrackMap finds this camera by the mapCam tag.
		s.mapCam.tag = "mapCam";
		s.mapCam.AddComponent<Camera>();
		s.BuildTrack();
		// Championship mode (raceMode 0) reads LapsChamp and every other mode reads Laps. With
		// mode 1 and Laps set to 3 this gives 3. It must run before BuildHud, which writes the
		// total into the lap label.
		IRDSStatistics.totalLaps = PlayerPrefs.GetInt(MenuUIAnimator.raceMode == 0 ? "LapsChamp" : "Laps");
		s.BuildHud(layouts);
		// A car's index in cars is also its index into the progress and lapTime arrays that Gap
		// reads. Index 0 is the player.
		for (int i = 0; i < HandleGraphicsQuality.rivalsNumber; i++)
		{
			s.cars.Add(s.BuildCar(i, i == 0));
		}
		s.player = s.cars[0];
		// As the plug-in does when the race begins: the player's car becomes the current car.
		IRDSStatistics.CurrentCar = s.player.GetComponent<IRDSCarControllerAI>();
		return s;
	}

	/// <summary>
	/// These are active root objects in the scene, each registered under the name that
	/// Resources.Load will ask for.
	/// </summary>
	void RegisterPrefabs()
	{
		GameObject wrongWay = Node(null, "WrongWay");
		Add<UILabel>(wrongWay, "Label");
		Resources.Register("WrongWay", wrongWay);
		Resources.Register("HeatDistortion", Node(null, "HeatDistortion"));
		GameObject half = Node(null, "halfCar");
		Add<MeshRenderer>(half, "halfCarMesh");
		Resources.Register("halfCar", half);
		Resources.Register("parabrezz", Node(null, "parabrezz"));
		Resources.Register("BrakeVentFR", Node(null, "BrakeVentFR"));
		Resources.Register("BrakeVentFL", Node(null, "BrakeVentFL"));
	}

	/// <summary>
	/// The parent defaults to track, so BuildTrack must assign track before its first call. Each
	/// trigger is a 10 wide, 4 high, 4 deep box at x 0.
	/// </summary>
	BoxCollider Trigger(string name, float z, string tag = "Untagged", int layer = 0, GameObject parent = null)
	{
		var box = Add<BoxCollider>(parent ?? track, name);
		box.isTrigger = true;
		box.size = new Vector3(10, 4, 4);
		box.gameObject.tag = tag;
		box.gameObject.layer = layer;
		box.transform.position = new Vector3(0, 0, z);
		return box;
	}

	void BuildTrack()
	{
		track = Node(null, "3DTRACK");
		Node(track, "Asphalt").layer = 8;
		sectorOne = Trigger("SectorOne", 100);
		lapHalf = Trigger("HalfLap", 200, layer: 10);
		GameObject detector = Node(track, "DrsDetector");
		detector.tag = "drsDetector";
		// The DRS zone hangs under the node tagged drsDetector, not directly under track.
		drsZone = Trigger("DrsZone", 300, "drsZone", 0, detector);
		brakeZone = Trigger("Brake100", 400, "100");
		pitEntrance = Trigger("PitIn", 500, "PitEntrance");
		pitExit = Trigger("PitOut", 600, "PitExit");
		lookAheadIn = Trigger("LookAheadIn", 700, layer: 12);
		lookAheadOut = Trigger("LookAheadOut", 800, layer: 13);
		lapLine = Trigger("LapLine", 900, layer: 11);
	}

	static UILabel Label(GameObject parent, string name, string text = "")
	{
		var label = Add<UILabel>(parent, name);
		label.text = text;
		return label;
	}

	void BuildHud(GameObject layouts)
	{
		uiRoot = Node(null, "UI Root");
		GameObject ui = Node(uiRoot, "inRaceUI");
		Node(uiRoot, "PauseScreen", false);
		GameObject pit = Node(ui, "PitMenu", false);
		var labels = new List<UILabel>();
		// There are five tyre buttons, each with its own Laps label. pitLabels keeps the labels in
		// this button order.
		foreach (string button in new[] { "MegaSoft", "PlusButton", "SoftButton", "MediumButton", "Hard" })
		{
			GameObject b = Node(pit, button);
			b.AddComponent<UIButton>();
			Node(b, "Background");
			Node(b, "Icon");
			labels.Add(Label(b, "Laps"));
		}
		pitLabels = labels.ToArray();
		Node(ui, "BoxCalling", false).AddComponent<TweenScale>();
		Node(ui, "LastLapBg").AddComponent<UISprite>();
		Node(ui, "LapBg").AddComponent<UISprite>();
		driveThrough = Node(ui, "DriveThrough").AddComponent<TweenScale>();
		// The tween starts disabled. damageLogic plays it forward on a penalty, and the race loop
		// counts the penalty as served once its direction is Reverse.
		driveThrough.enabled = false;
		hud = ui.AddComponent<odometerHandler>();
		hud.pitWindow = pit;
		hud.drsIcon = Add<UISprite>(ui, "AlaMobile");
		hud.drsOff = new Color(0.27f, 0.27f, 0.27f);
		hud.drsCanEnable = Color.white;
		hud.alaMobileLabel = Node(ui, "DrsMessage");
		hud.dcbd = hud.alaMobileLabel.AddComponent<TweenScale>();
		// These are the first two layouts created in Build, so Build must run before this.
		hud.tiltCont = layouts.transform.GetChild(0).gameObject;
		hud.touchCont = layouts.transform.GetChild(1).gameObject;
		hud.controlUI = Node(ui, "ControlMenu", false);
		hud.labelTap = Node(hud.controlUI, "TapLabel");
		hud.lapelTilt = Node(hud.controlUI, "TiltLabel");
		GameObject radar = Node(ui, "CarRadar");
		hud.radFL = Add<UISprite>(radar, "FL");
		hud.radFR = Add<UISprite>(radar, "FR");
		hud.radRL = Add<UISprite>(radar, "RL");
		hud.radRR = Add<UISprite>(radar, "RR");
		hud.fWing = Add<UISprite>(radar, "FrontWing");
		hud.rWIng = Add<UISprite>(radar, "RearWing");
		GameObject gauges = Node(ui, "Gauges");
		hud.gearText = Label(gauges, "Gear");
		hud.rpmText = Label(gauges, "Rpm");
		hud.rpmFill = Add<UISlider>(gauges, "RpmBar");
		hud.turboFill = Add<UISlider>(gauges, "TurboBar");
		hud.Speed = Label(gauges, "Speed");
		// With three laps this reads Lap 1/3.
		hud.playerLap = Label(gauges, "Lap", "Lap 1/" + IRDSStatistics.totalLaps);
		hud.currentLap = Label(gauges, "CurrentLap");
		hud.lastLap = Label(gauges, "LastLap");
		hud.playerPosition = Label(gauges, "Position");
		hud.ItemsToDisableOnEnd = new GameObject[6];
		// Six items are hidden at the end. Only the last one starts with text, the km/h unit.
		for (int i = 0; i < 6; i++) hud.ItemsToDisableOnEnd[i] = Label(gauges, "EndItem" + i, i == 5 ? "km/h" : "").gameObject;
		hud.lapDecos = new[] { Add<UISprite>(gauges, "LapDeco").gameObject };
		GameObject after = Node(ui, "DriverAfter");
		after.AddComponent<TweenScale>();
		hud.posAfter = Label(after, "Pos");
		hud.gapAfter = Label(after, "Gap");
		hud.nameAfter = Label(after, "Name");
		hud.colorAfter = Add<UISprite>(after, "Colour");
		GameObject before = Node(ui, "DriverBefore");
		before.AddComponent<TweenScale>();
		hud.posBefore = Label(before, "Pos");
		hud.gapBefore = Label(before, "Gap");
		hud.nameBefore = Label(before, "Name");
		hud.colorBefore = Add<UISprite>(before, "Colour");
		hud.semaforo = Node(ui, "Lights", false);
		hud.tlightsOn = new GameObject[5];
		for (int i = 0; i < 5; i++) hud.tlightsOn[i] = Node(hud.semaforo, "Light" + i);
		hud.finalUI = Node(ui, "FinalStandings", false);
		// There is one hidden standings row per car, Position1 upward, sized by the same
		// rivalsNumber as the car list.
		hud.positionObj = new GameObject[HandleGraphicsQuality.rivalsNumber];
		for (int i = 0; i < hud.positionObj.Length; i++) hud.positionObj[i] = Node(hud.finalUI, "Position" + (i + 1), false);
		hud.bestLapF = Label(hud.finalUI, "BestLap");
		hud.lastLapF = Label(hud.finalUI, "LastLap");
		hud.loadSimb = Node(ui, "Loading", false);
		// The object is found by name, so Build must create MobileControlManager before BuildHud.
		hud.imc = GameObject.Find("MobileControlManager").GetComponent<IRDSUIMobileControls>();
		hud.calls = new AudioClip[4];
		// These are four silent mono clips at 44.1 kHz with 44100 × (2 + i) samples, so they last
		// 2, 3, 4 and 5 seconds.
		for (int i = 0; i < 4; i++) hud.calls[i] = AudioClip.Create("radio" + i, 44100 * (2 + i), 1, 44100, false);
	}

	static MeshRenderer Mesh(GameObject parent, string name)
	{
		var r = Add<MeshRenderer>(parent, name);
		r.sharedMaterial = new Material((Shader)null) { name = "TireDefault" };
		return r;
	}

	/// <summary>
	/// Rear wheels are powered and front ones are not, and only the front ones get a Caliper. The
	/// tyre mesh named lod appears twice: under Tire, and under CamberTransform/Tire beside a
	/// Tire_LOD1 renderer.
	/// </summary>
	GameObject Wheel(GameObject car, string name, string lod, bool front)
	{
		GameObject wheel = Node(car, name);
		var w = wheel.AddComponent<IRDSWheel>();
		w.isPoweredWheel = !front;
		w.grip = 2f;
		w.brakeFrictionTorque = 10000f;
		Mesh(Node(wheel, "Tire"), lod);
		if (front) Node(wheel, "Caliper");
		GameObject camber = Node(Node(wheel, "CamberTransform"), "Tire");
		Mesh(camber, lod);
		Mesh(camber, "Tire_LOD1");
		return wheel;
	}

	// A car with the child names and components that carModifier, SteeringWheelUI and damageLogic look up. It is
	// built inactive and switched on once complete, so Awake sees its settings as Unity's serialized fields.
	carModifier BuildCar(int index, bool isPlayer)
	{
		// The cars are parked along x at 50, 70, 90 and so on, clear of the triggers at x 0. The
		// race loop records these spots and returns each car to its own after every frame.
		GameObject car = Node(null, isPlayer ? "PlayerCar" : "Car" + index, false);
		car.transform.position = new Vector3(50 + 20 * index, 0, 0);
		car.AddComponent<Rigidbody>();
		car.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
		var ai = car.AddComponent<IRDSCarControllerAI>();
		// Driver names are the index as text and start positions are index + 1, so the player
		// starts first.
		ai.driverName = index.ToString();
		ai.racePosition = index + 1;
		ai.LOOKAHEAD_FACTOR = 1f;
		car.AddComponent<IRDSDrivetrain>().Rpm = 3000f;
		car.AddComponent<IRDSCarControllInput>();
		car.AddComponent<IRDSPlayerControls>();
		car.AddComponent<IRDSAerodynamicResistance>().coefficients = new Vector3(0.5f, 0.8f, 0.3f);
		car.AddComponent<AudioSource>();
		car.AddComponent<EngineAudio>();
		Wheel(car, "WheelRL1", "tire_LOD0", false);
		Wheel(car, "WheelRR2", "tire_LOD0", false);
		Wheel(car, "WheelFR3", "TireLOD0", true);
		GameObject fl = Wheel(car, "WheelFL4", "TireLOD0", true);
		// Livery looks up this exact path, so its node names must stay in step with it.
		GameObject rig = Node(Node(Node(Node(car, "Body"), "MainBody"), "Center"), "F14T_RIGGED");
		GameObject driver = Node(rig, "DriverScaled1");
		Add<SimpleIKSolver>(driver, "LeftArm");
		Add<SimpleIKSolver>(driver, "RightArm");
		GameObject exterior = Node(rig, "F14TEXTERIOR_LOD0");
		Node(exterior, "HaloLods(Clone)");
		Add<MeshRenderer>(exterior, "LOD_0").sharedMaterial = new Material((Shader)null) { name = "Livery" + index };
		Add<IRDSCameraPosition>(Node(car, "CameraViews"), "ExteriorViewN");
		Add<AudioSource>(car, "audioEngine");
		Add<IRDSWing>(car, "FrontWing").transform.localPosition = new Vector3(0, 0.2f, 2f);
		Add<IRDSWing>(car, "RearWing").transform.localPosition = new Vector3(0, 0.8f, -2f);
		var damage = car.AddComponent<damageLogic>();
		damage.wheelFL = fl;
		damage.DriveThroughTS = driveThrough;
		damage.breakSpeed = 30f;
		var mod = car.AddComponent<carModifier>();
		mod.playercar = isPlayer;
		mod.idsw = car.GetComponentsInChildren<IRDSWheel>(true);
		// startingTires cycles 0 to 4 with the index, and every car is due in the box on lap 2.
		mod.thisPitStrategy = new pitCluster { startingTires = index % 5, boxLap = 2 };
		if (isPlayer)
		{
			var wheelUI = car.AddComponent<SteeringWheelUI>();
			GameObject display = Node(Node(rig, "SteeringWheel"), "Display");
			wheelUI.gearText = Add<TextMesh>(display, "Gear");
			wheelUI.rpmText = Add<TextMesh>(display, "Rpm");
			wheelUI.currentLap = Add<TextMesh>(display, "LapTime");
			wheelUI.leds = new GameObject[10];
			for (int i = 0; i < 10; i++) wheelUI.leds[i] = Node(display, "Led" + i);
		}
		// The car is switched on only now, after every component and field has been set.
		car.SetActive(true);
		return mod;
	}

	// Drives a car into a trigger for one frame and back to its place on the side of the track.
	public void Pass(carModifier car, BoxCollider trigger, float frame = 0.1f)
	{
		// This takes two frames: one inside the trigger and one back at the parked spot, so the
		// trigger sees the car both enter and leave.
		Vector3 park = car.transform.position;
		car.transform.position = trigger.transform.position;
		EngineLoop.RunFrame(frame);
		car.transform.position = park;
		EngineLoop.RunFrame(frame);
	}

	public static Material Livery(carModifier car)
	{
		return car.transform.Find("Body/MainBody/Center/F14T_RIGGED/F14TEXTERIOR_LOD0/LOD_0").GetComponent<MeshRenderer>().sharedMaterial;
	}

	carModifier AtPosition(int position)
	{
		// This returns null when no car holds the position, such as 0 ahead of the leader. With
		// duplicate positions, List.Find gives the first in cars order.
		return cars.Find(c => c.GetComponent<IRDSCarControllerAI>().racePosition == position);
	}

	// Seconds between the player and another car, from each car's progress in laps and its lap time: since that car
	// passed the player's point, or until it reaches it.
	float Gap(carModifier car, float[] progress, float[] lapTime)
	{
		int i = cars.IndexOf(car);
		// This uses the other car's lap time and the absolute difference. Example: player at 1.30
		// laps and a car at 1.25 with a 59.5 s lap gives 0.05 × 59.5 = 2.975 s.
		return System.Math.Abs(progress[0] - progress[i]) * lapTime[i];
	}

	// As the racing plug-in does when the player passes the sector-one line: the gaps to the cars just behind and just
	// ahead in the race, with their livery colours.
	public void ShowGaps(float[] progress, float[] lapTime)
	{
		int position = player.GetComponent<IRDSCarControllerAI>().racePosition;
		// The car behind holds position + 1 and the car ahead position − 1. Each side is skipped
		// when no car holds it, so the leader shows no gap ahead and the last car none behind.
		carModifier behind = AtPosition(position + 1), ahead = AtPosition(position - 1);
		if (behind != null) hud.onShowGapWithNext(Gap(behind, progress, lapTime), behind.GetComponent<IRDSCarControllerAI>(), Livery(behind).color);
		if (ahead != null) hud.onShowGapWithPrev(Gap(ahead, progress, lapTime), ahead.GetComponent<IRDSCarControllerAI>(), Livery(ahead).color);
	}

	// As the plug-in's DRS detection does when the player passes the detector: from lap 2, within 1 s of the car ahead.
	public void DetectDrs(float[] progress, float[] lapTime)
	{
		var ai = player.GetComponent<IRDSCarControllerAI>();
		carModifier ahead = AtPosition(ai.racePosition - 1);
		// Example: on lap 2 with a 0.8 s gap this calls onDrsCanBeEnabled, but on lap 1 or at 1.2
		// s nothing is called. Nothing here turns DRS off.
		if (ahead != null && ai.GetLap() >= 2 && Gap(ahead, progress, lapTime) <= 1f) hud.onDrsCanBeEnabled();
	}

	// Drives a car into the back of the car ahead at the given closing speed, on a stretch clear of the triggers,
	// for one frame, and both back to their places.
	public void Bump(carModifier car, carModifier ahead, float speed, float frame = 0.1f)
	{
		Vector3 park = car.transform.position, parkAhead = ahead.transform.position;
		// The cars sit at z −100 and −96, short of the first trigger at z 100. Their 4 m long
		// boxes meet at −98.
		car.transform.position = new Vector3(0, 0, -100);
		ahead.transform.position = new Vector3(0, 0, -96);
		// This gives a closing speed of exactly speed. Example: with the player at 60 m/s along z
		// and speed 20, the car ahead moves at 40 m/s.
		ahead.GetComponent<Rigidbody>().velocity = car.GetComponent<Rigidbody>().velocity - new Vector3(0, 0, speed);
		EngineLoop.RunFrame(frame);
		car.transform.position = park;
		ahead.transform.position = parkAhead;
		EngineLoop.RunFrame(frame);
	}

	public static void Run(float seconds, float frame = 0.1f)
	{
		// Frames are counted by rounding. Run(1, 0.3) runs 3 frames (0.9 s), and anything under
		// half a frame runs none.
		for (int i = (int)System.Math.Round(seconds / frame); i > 0; i--) EngineLoop.RunFrame(frame);
	}
}
