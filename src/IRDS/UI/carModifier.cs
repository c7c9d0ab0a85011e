/*
 * Makes per-car changes on top of the IRDS car components: visuals and tire materials in Awake and
 * Start, player setup choices and compound grip ranges from PlayerPrefs, and a per-frame tire grip
 * model. Awake must scale the grip ranges before Start calls setTireRange, which reads them; Start
 * then caches the wheel, drivetrain and input components that FixedUpdate and Update rely on.
 * Trigger callbacks set shared flags (overridePlayerControls, drsEnabled, isInPit, goPit) that the
 * update loops act on. Most player-only UI and rendering work goes through the oH handler found
 * under "UI Root".
 */
using UnityEngine;

using System;
using IRDS.UI;





namespace IRDS.UI
{
	//This script is attached to the car itself, so that we can override some basic features of it like the setup and the tire temp.
	public class carModifier : MonoBehaviour
	{



		private bool highGraphics;
		public bool playercar;
		private Rigidbody myRigidbody;
		private bool rigidSwitch;
		private IRDSCarControllerAI icca;
		private bool overridePlayerControls;
		private int overrideSpeed;
		private bool overrideMinSpeed;
		private IRDSDrivetrain idt;
		private IRDSAerodynamicResistance iar;
		/// <summary>
		/// Sized to four in Start and filled per wheel, so the car must have at most four IRDSWheel
		/// children.
		/// </summary>
		private float[] BrakeTorques;
		public IRDSWheel[] idsw;
		private IRDSCarControllInput icinp;
		private bool ExitFromPitPart;
		public bool goPit;
		private bool isInPit;
		private bool forceMinSpeed;
		public Color thisCarCol;
		private UISprite DrsIcon;
		private bool drsEnabled;
		private Vector3 originalAeroResistance;
		private float originalGrip;
		/// <summary>
		/// Tire temperature threshold from GetTyreTemp above which grip starts to fall; set from
		/// gripRanges by setTireRange.
		/// </summary>
		private float gripRange;
		/// <summary>
		/// Temperature span over which grip drops by gripToOne; a larger value gives a slower fall.
		/// </summary>
		private float decayRange;

		/// <summary>
		/// Grip lost per decayRange of extra temperature, equal to originalGrip minus 1.
		/// </summary>
		private float gripToOne;
		private float totalRange;

		[Header("MS,PS,S,M,H")]
		public int gommaScelta;
		private int chosenTire;
		private string pitTyre;

		private odometerHandler oH;

		public bool doubleLap;
		private int terrainCheckCounter;
		private int wheelTurn;
		private MeshRenderer[] tiresRenderers;
		private float[] tiresDirts;
		private bool engineDisabled;
		private bool halfway;
		private int lapIn;
		private float lookAheadMax;
		private float lookAheadMin;

		public pitCluster thisPitStrategy;


		private bool goingWrongWay;
		float wwayTimer;
		private bool penalizedForWWay;

		private float[] orignialGrip = new float[4];

		private GameObject distorter;
		/// <summary>
		/// Per-compound arrays in MS, PS, S, M, H order, indexed by chosenTire; Awake may replace
		/// gripRanges with scaled copies for longer races.
		/// </summary>
		private float[] gripRanges = new float[] { 0.055f, 0.165f, 0.275f, 0.55f, 1.65f };
		private float[] decayRanges = new float[] { 0.022f, 0.0275f, 0.0385f, 0.055f, 0.165f };
		private float[] originalGrips = new float[] { 2.2f, 2.1f, 2.0f, 1.9f, 1.8f }; //MS,PS,S,M,H

		private bool oldAutoBr;
		private float oldBrInput;
		/// <summary>
		/// Maps a compound name to its index and loads that compound's grip constants. If no name
		/// matches, chosenTire and pitTyre keep their old values (index 0 at first). For "TireSoft"
		/// with default ranges: chosenTire 2, gripRange 0.275, decayRange 0.0385, totalRange
		/// 0.3135, originalGrip 2.0, gripToOne 1.0.
		/// </summary>
		public void setTireRange(string tireName)
		{
			string[] tipo = new string[] { "TireMegaSoft", "TirePlusSoft", "TireSoft", "TireMedium", "TireHard" };
			for (int i = 0; i < tipo.Length; i++)
			{
				if (tipo[i] == tireName)
				{
					chosenTire = i;
					pitTyre = tipo[i];
				}
			}
			totalRange = gripRanges[chosenTire] + decayRanges[chosenTire];
			decayRange = decayRanges[chosenTire];
			originalGrip = originalGrips[chosenTire];

			gripToOne = originalGrip - 1;
			gripRange = gripRanges[chosenTire];


		}
		/// <summary>
		/// Only the player car subscribes, from Start; the handler just stores the flag that Update
		/// reads.
		/// </summary>
		private void OnAddWWayListener()
		{
			GetComponent<IRDSCarControllerAI>().onWrongWay += HandleOnWrongWay;
		}

		private void HandleOnWrongWay(bool wrongWay)
		{
			goingWrongWay = wrongWay;
		}

		private void OnRemoveWWayListener()
		{
			GetComponent<IRDSCarControllerAI>().onWrongWay -= HandleOnWrongWay;
		}
		private void Awake()
		{
			//Making ranges larger for longer races
			if (PlayerPrefs.GetInt("GraphicsLevel") == 1)
			{
				highGraphics = true;
			}
			// raceMode above zero reads the "Laps" key and raceMode zero reads "LapsChamp"; a
			// negative raceMode scales nothing. For 3 or 4 laps each compound's range is
			// multiplied (×2, ×3.5, ×2, ×1.5, ×1); for 5 laps the factors are larger. Other lap
			// counts keep the defaults. With 5 laps Soft becomes 0.275 × 5 = 1.375.
			if (MenuUIAnimator.raceMode > 0)
			{
				if (PlayerPrefs.GetInt("Laps") > 2 && PlayerPrefs.GetInt("Laps") < 5)
				{
					gripRanges = new float[] { gripRanges[0] * 2f, gripRanges[1] * 3.5f, gripRanges[2] * 2f, gripRanges[3] * 1.5f, gripRanges[4] };
				}
				if (PlayerPrefs.GetInt("Laps") == 5)
				{
					gripRanges = new float[] { gripRanges[0] * 4f, gripRanges[1] * 7.5f, gripRanges[2] * 5f, gripRanges[3] * 3f, gripRanges[4] * 1.33f };
				}
			}
			if (MenuUIAnimator.raceMode == 0)
			{
				if (PlayerPrefs.GetInt("LapsChamp") > 2 && PlayerPrefs.GetInt("LapsChamp") < 5)
				{
					gripRanges = new float[] { gripRanges[0] * 2f, gripRanges[1] * 3.5f, gripRanges[2] * 2f, gripRanges[3] * 1.5f, gripRanges[4] };
				}
				if (PlayerPrefs.GetInt("LapsChamp") == 5)
				{
					gripRanges = new float[] { gripRanges[0] * 4f, gripRanges[1] * 7.5f, gripRanges[2] * 5f, gripRanges[3] * 3f, gripRanges[4] * 1.33f };
				}
			}

			MaterialPropertyBlock materialBlock = new MaterialPropertyBlock();
			// Each Find here and below needs the exact child names of the car prefab, or it throws
			// on the null result.
			MeshRenderer[] driverSpheres = this.transform.Find("Body").transform.Find("MainBody").transform.Find("Center").transform.Find("F14T_RIGGED").transform.Find("DriverScaled1").GetComponentsInChildren<MeshRenderer>();


			//setting camera proportions relative to this car, that's bigger than the others, aka the player car
			transform.Find("CameraViews").transform.Find("ExteriorViewN").GetComponent<IRDSCameraPosition>().HeightDamping = 100.00f;
			transform.Find("CameraViews").transform.Find("ExteriorViewN").GetComponent<IRDSCameraPosition>().RotationDamping = 50.00f;

			//nice lowering
			transform.Find("WheelFR3").Find("Tire").Find("TireLOD0").localPosition = Vector3.zero;
			transform.Find("WheelFL4").Find("Tire").Find("TireLOD0").localPosition = Vector3.zero;

			tiresRenderers = new MeshRenderer[4];

			// Renderer slots: 0 rear left, 1 rear right, 2 front right, 3 front left; checkTerrain
			// indexes tiresRenderers and tiresDirts by the same slot.
			tiresRenderers[2] = transform.Find("WheelFR3").Find("Tire").Find("TireLOD0").GetComponent<MeshRenderer>();
			tiresRenderers[3] = transform.Find("WheelFL4").Find("Tire").Find("TireLOD0").GetComponent<MeshRenderer>();
			tiresRenderers[1] = transform.Find("WheelRR2").Find("Tire").Find("tire_LOD0").GetComponent<MeshRenderer>();
			tiresRenderers[0] = transform.Find("WheelRL1").Find("Tire").Find("tire_LOD0").GetComponent<MeshRenderer>();

			// Only the player car gets tiresDirts, so checkTerrain, which uses it, must stay
			// player-only.
			if (playercar)
			{
				tiresDirts = new float[4];
				tiresRenderers[0].material = Resources.Load("Tires/" + PlayerPrefs.GetString("tire")) as Material;
				tiresRenderers[1].material = Resources.Load("Tires/" + PlayerPrefs.GetString("tire")) as Material;
				tiresRenderers[2].material = Resources.Load("Tires/" + PlayerPrefs.GetString("tire")) as Material;
				tiresRenderers[3].material = Resources.Load("Tires/" + PlayerPrefs.GetString("tire")) as Material;
				//add brake vents only on player cars

				GameObject ventLeft = GameObject.Instantiate(Resources.Load("BrakeVentFR") as GameObject);
				ventLeft.transform.parent = transform.Find("WheelFR3").Find("Caliper");
				// The two vents sit on opposite sides of their calipers, hence the mirrored ±0.162
				// x offsets.
				ventLeft.transform.localPosition = new Vector3(-0.162f, 0.0f, 0.0f);
				ventLeft.transform.localEulerAngles = Vector3.zero;

				GameObject ventRight = GameObject.Instantiate(Resources.Load("BrakeVentFL") as GameObject);
				ventRight.transform.parent = transform.Find("WheelFL4").Find("Caliper");
				ventRight.transform.localPosition = new Vector3(0.162f, 0.0f, 0.0f);
				ventRight.transform.localEulerAngles = Vector3.zero;

			}
			else
			{
				// AI cars swap the shader on every sibling mesh of each tire renderer, so all tire
				// LODs under that parent change.
				for (int j = 0; j < tiresRenderers.Length; j++)
				{
					for (int k = 0; k < tiresRenderers[j].transform.parent.childCount; k++)
					{
						tiresRenderers[j].transform.parent.GetChild(k).GetComponent<MeshRenderer>().material.shader = Resources.Load("tireShaderSimple") as Shader;
					}
				}

			}
			this.GetComponent<IRDSPlayerControls>().controlType = IRDSPlayerControls.ControlType.KeyboardARA;


		}
		/// <summary>
		/// Applies the player's saved setup. A value of 0 lowers a setting, 2 raises it, and any
		/// other value or a missing key leaves it unchanged. The car needs at least two IRDSWing
		/// components; the first wing counts as front if its local z is positive, otherwise the
		/// pair is swapped.
		/// </summary>
		private void setSetup()
		{

			IRDSWing fWing = null;
			IRDSWing rWing = null;
			IRDSWing[] allWings = this.GetComponentsInChildren<IRDSWing>();
			if (allWings[0].transform.localPosition.z > 0)
			{
				fWing = allWings[0];
				rWing = allWings[1];
			}
			else
			{
				rWing = allWings[0];
				fWing = allWings[1];
			}
			if (PlayerPrefs.HasKey("fwingSetup"))
			{
				int F = PlayerPrefs.GetInt("fwingSetup");
				if (F == 0)
				{
					fWing.liftCoefficient -= 0.1f;
				}
				if (F == 2)
				{
					fWing.liftCoefficient += 0.1f;
				}
			}

			if (PlayerPrefs.HasKey("rwingSetup"))
			{
				int Rr = PlayerPrefs.GetInt("rwingSetup");
				if (Rr == 0)
				{
					rWing.liftCoefficient -= 0.1f;
				}
				if (Rr == 2)
				{
					rWing.liftCoefficient += 0.1f;
				}

			}

			if (PlayerPrefs.HasKey("suspensionSetup"))
			{
				int s = PlayerPrefs.GetInt("suspensionSetup");
				if (s == 0)
				{
					for (int i = 0; i < idsw.Length; i++)
					{
						// The low setting removes 0.004 travel and the high one adds 0.020, so the
						// two steps are not symmetric.
						idsw[i].suspensionTravel -= 0.004f;
					}
				}
				if (s == 2)
				{
					for (int j = 0; j < idsw.Length; j++)
					{
						idsw[j].suspensionTravel += 0.020f;
					}
				}
			}

		}
		/// <summary>
		/// Gives every wheel in idsw fixed grip and brake torque values.
		/// </summary>
		private void aicarsTire()
		{
			for (int i = 0; i < idsw.Length; i++)
			{
				idsw[i].SetGrip(4.0f);
				idsw[i].grip = 2.0f;
				idsw[i].brakeFrictionTorque = 20000.0f;
			}
		}
		private void Start()
		{
			if (PlayerPrefs.GetInt("Halo") == 1)
			{
				Destroy(this.transform.Find("Body").Find("MainBody").Find("Center").Find("F14T_RIGGED").Find("F14TEXTERIOR_LOD0").Find("HaloLods(Clone)").gameObject);
			}

			// Heat distortion effect is placed behind the car and turned 180°; Start disables it
			// when graphics are low, and FixedUpdate toggles it by speed.
			GameObject distTemp = GameObject.Instantiate(Resources.Load("HeatDistortion") as GameObject);
			distTemp.transform.parent = transform;
			distTemp.transform.localPosition = new Vector3(0.00f, 0.262f, -2.25f);
			distTemp.transform.localEulerAngles = new Vector3(0.00f, 180.00f, 0.00f);
			distorter = distTemp;



			GameObject.Find("IRDSManager").transform.Find("RaceTrackPositionsRollingStart").transform.Find("Waypoint_0").GetComponent<MeshRenderer>().enabled = false;


			if (!playercar)
			{
				// The AI tire material comes from the car's pit strategy; the other renderers
				// share that one instance, so all AI tires show the same compound.
				tiresRenderers[0].material = Resources.Load("TiresAI/" + thisPitStrategy.startingTires.ToString()) as Material;
				tiresRenderers[1].sharedMaterial = tiresRenderers[0].material;
				tiresRenderers[2].sharedMaterial = tiresRenderers[0].material;
				tiresRenderers[3].sharedMaterial = tiresRenderers[0].material;
				transform.Find("WheelFR3").Find("CamberTransform").Find("Tire").Find("Tire_LOD1").GetComponent<MeshRenderer>().sharedMaterial = tiresRenderers[0].material;
				transform.Find("WheelFL4").Find("CamberTransform").Find("Tire").Find("Tire_LOD1").GetComponent<MeshRenderer>().sharedMaterial = tiresRenderers[0].material;
				transform.Find("WheelRR2").Find("CamberTransform").Find("Tire").Find("Tire_LOD1").GetComponent<MeshRenderer>().sharedMaterial = tiresRenderers[0].material;
				transform.Find("WheelRL1").Find("CamberTransform").Find("Tire").Find("Tire_LOD1").GetComponent<MeshRenderer>().sharedMaterial = tiresRenderers[0].material;

				this.GetComponent<EngineAudio>().enabled = false;

				transform.Find("Body").Find("MainBody").Find("Center").Find("F14T_RIGGED").Find("DriverScaled1").GetChild(0).GetComponent<SimpleIKSolver>().IsActive = false;
				transform.Find("Body").Find("MainBody").Find("Center").Find("F14T_RIGGED").Find("DriverScaled1").GetChild(1).GetComponent<SimpleIKSolver>().IsActive = false;


				aicarsTire();

			}

			if (playercar)
			{
				// The map camera is parented 5 units above the car and pitched 90° to look
				// straight down, so it follows the player.
				GameObject mCam = GameObject.FindWithTag("mapCam");
				mCam.transform.parent = transform;
				mCam.transform.localPosition = new Vector3(0f, 5f, 0f);
				mCam.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
				oH = GameObject.Find("UI Root").transform.Find("inRaceUI").GetComponent<odometerHandler>();
				GameObject halfCar = GameObject.Instantiate(Resources.Load("halfCar") as GameObject);
				GameObject windShiled = GameObject.Instantiate(Resources.Load("parabrezz") as GameObject);
				halfCar.transform.parent = this.transform.Find("Body").Find("MainBody").Find("Center").Find("F14T_RIGGED").Find("F14TEXTERIOR_LOD0");
				halfCar.transform.localPosition = Vector3.zero;
				halfCar.transform.localEulerAngles = Vector3.zero;

				windShiled.transform.parent = this.transform.Find("Body").Find("MainBody").Find("Center").Find("F14T_RIGGED").Find("F14TEXTERIOR_LOD0");

				GameObject fullCar = this.transform.Find("Body").Find("MainBody").Find("Center").Find("F14T_RIGGED").Find("F14TEXTERIOR_LOD0").Find("LOD_0").gameObject;
				// The half body uses the same material as the full body and starts hidden; both
				// are handed to oH to switch between.
				halfCar.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = fullCar.GetComponent<MeshRenderer>().sharedMaterial;
				halfCar.SetActive(false);


				oH.halfCar = halfCar;
				oH.fullCar = fullCar;
				windShiled.transform.localScale = Vector3.one;
				windShiled.transform.localEulerAngles = Vector3.zero;
				windShiled.transform.localPosition = Vector3.zero;
				OnAddWWayListener();
				transform.Find("audioEngine").GetComponent<AudioSource>().Stop();
				transform.Find("audioEngine").GetComponent<AudioSource>().loop = false;
				transform.Find("audioEngine").GetComponent<AudioSource>().clip = null;
				transform.Find("audioEngine").gameObject.SetActive(false);
				// Needs Awake's gripRanges scaling to have run already; the chosen compound also
				// becomes pitTyre, used by the pit tire swap.
				setTireRange(PlayerPrefs.GetString("tire"));
				this.GetComponent<EngineAudio>().playerCar = true;
			}

			iar = GetComponent<IRDSAerodynamicResistance>();
			// The aero coefficients are saved before any DRS zone can zero them, so HandleDRS can
			// restore them.
			originalAeroResistance = iar.coefficients;
			myRigidbody = GetComponent<Rigidbody>();
			icca = GetComponent<IRDSCarControllerAI>();
			idsw = GetComponentsInChildren<IRDSWheel>();
			idt = GetComponent<IRDSDrivetrain>();
			icinp = GetComponent<IRDSCarControllInput>();

			BrakeTorques = new float[4];

			//code to get grip
			for (int i = 0; i < idsw.Length; i++)
			{
				BrakeTorques[i] = idsw[i].brakeFrictionTorque;
				orignialGrip[i] = idsw[i].grip;
			}

			idt.shiftDownRpmPercent = 0.75f;

			if (playercar)
			{
				DrsIcon = GameObject.Find("UI Root").transform.Find("inRaceUI").transform.Find("AlaMobile").GetComponent<UISprite>();
				oH.myCarMod = this.GetComponent<carModifier>();
				oH.driverScaled = this.GetComponent<SteeringWheelUI>().gearText.transform.parent.transform.parent.transform.parent.Find("DriverScaled1").gameObject;
				oH.steeringWheel = this.GetComponent<SteeringWheelUI>().gearText.transform.parent.transform.parent.gameObject;
			}


			if (this.transform.Find("audioEngine") != null)
			{
				this.transform.Find("audioEngine").gameObject.SetActive(false);
			}

			setSetup();

			if (highGraphics == false)
			{
				distorter.SetActive(false);
			}


			this.GetComponent<IRDSCarControllInput>().escFactor = 0.99f;
			this.GetComponent<IRDSCarControllInput>().TCLSlip = 0.4f;

		}
		/// <summary>
		/// Grip stays at originalGrip until the tire temperature passes gripRange, then falls
		/// linearly. It is clamped to 1.4 at the bottom. Example with Soft (2.0, gripRange 0.275,
		/// decay 0.0385): at temperature 0.29, grip = 2.0 − (0.015/0.0385)·1.0 ≈ 1.61; at 0.30 it
		/// would be about 1.35, so it clamps to 1.4. The multiplier only scales temperature inside
		/// the formula, not in the threshold test.
		/// </summary>
		private void doTireWearMath(IRDSWheel wheel, float multiplier)
		{
			//if wheel temperature is greater than this threshold then we start recalculating the grip
			if (wheel.GetTyreTemp() > gripRange)
			{
				wheel.grip = originalGrip - ((wheel.GetTyreTemp() * multiplier - gripRange) / decayRange) * gripToOne;
			}
			else
			{
				wheel.grip = originalGrip;
			}
			wheel.grip = Mathf.Clamp(wheel.grip, 1.4f, originalGrip);


		}
		private void FixedUpdate()
		{
			//Here we override the tireTemp built-in IRDS functions

			if (highGraphics)
			{
				// With high graphics the distortion hides above 5 units/s of speed and shows at
				// lower speed, but only the player car turns it back on.
				if (myRigidbody.velocity.magnitude > 5)
				{
					distorter.SetActive(false);
				}
				else if (playercar)
				{
					distorter.SetActive(true);

				}
			}

			if (playercar)
			{
				//this function models the tire grip behavior throughout the tire lifetime
				doTireWearMath(idsw[2], 1.0f);
				doTireWearMath(idsw[3], 1.0f);
				//equalizing rear grip to front grip
				idsw[0].grip = idsw[2].grip;
				idsw[1].grip = idsw[3].grip;

				terrainCheckCounter++;
				// checkTerrain resets the counter and handles one wheel per call, so each wheel is
				// updated every 40 fixed steps.
				if (terrainCheckCounter >= 10)
				{
					checkTerrain();
				}
			}


			if (drsEnabled)
			{
				HandleDRS();
			}
			// Shifts down at 75% RPM under heavy braking (over 0.5) and at 55% otherwise.
			if (idsw[0].brake > 0.5f)
			{
				idt.shiftDownRpmPercent = 0.75f;
			}
			else
			{
				idt.shiftDownRpmPercent = 0.55f;
			}


			if (isInPit && playercar)
			{
				// Once the left-front wheel leaves the ground in the pit, rigidSwitch latches and
				// stays set.
				if (
					!GetComponent<damageLogic>().wheelFL.GetComponent<IRDSWheel>().GetOnGround()
					)
				{
					rigidSwitch = true;
				}
				// Runs once per latch: it waits until the rigidbody has no constraints, swaps all
				// four tires to pitTyre, resets grip to the compound's base value, then clears the
				// latch.
				if (rigidSwitch && myRigidbody.constraints == RigidbodyConstraints.None)
				{
					if (playercar)
					{
						oH.pitWindow.SetActive(false);
						GetComponent<damageLogic>().AdjustWings();
						this.transform.Find("WheelFR3").Find("CamberTransform").Find("Tire").Find("TireLOD0").GetComponent<MeshRenderer>().material = Resources.Load("Tires/" + pitTyre) as Material;
						this.transform.Find("WheelFL4").Find("CamberTransform").Find("Tire").Find("TireLOD0").GetComponent<MeshRenderer>().material = Resources.Load("Tires/" + pitTyre) as Material;
						this.transform.Find("WheelRR2").Find("CamberTransform").Find("Tire").Find("tire_LOD0").GetComponent<MeshRenderer>().material = Resources.Load("Tires/" + pitTyre) as Material;
						this.transform.Find("WheelRL1").Find("CamberTransform").Find("Tire").Find("tire_LOD0").GetComponent<MeshRenderer>().material = Resources.Load("Tires/" + pitTyre) as Material;
						for (int i = 0; i < idsw.Length; i++)
						{
							idsw[i].SetGrip(originalGrips[chosenTire]);
							idsw[i].grip = originalGrips[chosenTire];
						}
						oH.setTireRange("Tires/" + pitTyre);
					}

					rigidSwitch = false;
				}
			}


			if (overridePlayerControls)
			{
				// overrideSpeed is set by the auto-brake triggers (27 or 22); above it the
				// throttle is cut every physics step while the override lasts.
				if (myRigidbody.velocity.magnitude > overrideSpeed)
				{
					idt.throttle = 0.0f;
					idt.throttleInput = 0.0f;
				}

			}
		}

		/// <summary>
		/// DRS stays open only while the throttle is pressed and the brake is not. The first
		/// throttle lift or brake press closes it for good, until a DRS trigger sets drsEnabled
		/// again. While open the aero coefficients are zero.
		/// </summary>
		private void HandleDRS()
		{
			if (icinp.GetThrottleInput() == 0 || icinp.brake > 0)
			{
				drsEnabled = false;
				iar.coefficients = originalAeroResistance;
				DrsIcon.color = new Color(68f / 255f, 68f / 255f, 68f / 255f, 255f / 255f);
			}
			else
			{
				iar.coefficients = Vector3.zero;
			}
		}

		private void Update()
		{

			if (playercar)
			{
				// The timer grows only while the player drives the wrong way, is not yet penalized
				// and is outside the pit. After 2 s a countdown shows; at 12 s the penalty is
				// applied once, because penalizedForWWay is never cleared here. Example: at
				// wwayTimer 5.4 the label shows RoundToInt(6.6) = 7.
				if(goingWrongWay && !penalizedForWWay && !isInPit)
				{

					if ( !isInPit){
						wwayTimer += Time.deltaTime;
						if (wwayTimer > 2f)
						{

							oH.wwayOb.SetActive(true);
							oH.wwayOb.transform.GetComponentInChildren<UILabel>().text = "WRONG WAY!" + "\n" + "Disqualified in " + Mathf.RoundToInt(12f - wwayTimer).ToString();
						}
						if (wwayTimer > 12f)
						{
							oH.playerPenalizedLast(true);
							penalizedForWWay = true;
						}
					}
				}
				else
				{
					// Also runs every frame after the penalty, so the timer stays at zero and the
					// alert stays hidden.
					wwayTimer = 0f;
					oH.disableWrongWayAlert();
				}
			}
			if (goPit)
			{
				// goPit is one-shot: set by a trigger or from outside, forwarded to the input
				// component, then cleared.
				icinp.SetGoPits(true);
				goPit = false;
			}

			artificialBraking();
		}

		private void artificialBraking()
		{
			if (overridePlayerControls)
			{
				if (myRigidbody.velocity.magnitude > overrideSpeed)
				{
					for (int i = 0; i < idsw.Length; i++)
					{
						// A 0.2 brake input is applied while the speed is over overrideSpeed, in
						// addition to the throttle cut in FixedUpdate.
						GetComponent<IRDSCarControllInput>().setBrakeInput(0.2f);
					}
					idt.throttle = 0.0f;
					idt.throttleInput = 0.0f;

				}

			}

			//managing autobrake and steerhelp logic
			if (oldAutoBr != autoBrakeLogic.autoBrakeEnabled)
			{
				onChangeSteerHelp(autoBrakeLogic.autoBrakeEnabled);
			}
			oldAutoBr = autoBrakeLogic.autoBrakeEnabled;
		}
		/// <summary>
		/// Handles one wheel slot per call, in turn. On "sandGrass" dirt rises by 0.05 per visit,
		/// otherwise it falls by 0.01, clamped to 0–1, and is used as the tire material alpha.
		/// Twenty visits on sand give full dirt, and one hundred visits elsewhere clear it.
		/// </summary>
		private void checkTerrain()
		{
			if (idsw[wheelTurn].currentMaterial != null)
			{
				if (idsw[wheelTurn].currentMaterial.name == "sandGrass")
				{
					tiresDirts[wheelTurn] += 0.05f;
					tiresDirts[wheelTurn] = Mathf.Clamp(tiresDirts[wheelTurn], 0.0f, 1.0f);
					tiresRenderers[wheelTurn].material.color = new Color(1.0f, 1.0f, 1.0f, tiresDirts[wheelTurn]);
				}
				else
				{
					tiresDirts[wheelTurn] -= 0.01f;
					tiresDirts[wheelTurn] = Mathf.Clamp(tiresDirts[wheelTurn], 0.0f, 1.0f);
					tiresRenderers[wheelTurn].material.color = new Color(1.0f, 1.0f, 1.0f, tiresDirts[wheelTurn]);
				}
			}
			else
			{
				tiresDirts[wheelTurn] -= 0.01f;
				tiresDirts[wheelTurn] = Mathf.Clamp(tiresDirts[wheelTurn], 0.0f, 1.0f);
				tiresRenderers[wheelTurn].material.color = new Color(1.0f, 1.0f, 1.0f, tiresDirts[wheelTurn]);
			}



			terrainCheckCounter = 0;
			wheelTurn++;
			// Wraps the wheel slot back to 0 after 3, so the renderer and wheel arrays must have
			// four entries.
			if (wheelTurn > 3)
			{
				wheelTurn = 0;
			}
		}
		private void onChangeSteerHelp(bool autob)
		{
			if (autob == false)
			{
				GetComponent<IRDSCarControllInput>().SetSteerHelpFactor(0.01f);
			}
			else
			{
				GetComponent<IRDSCarControllInput>().SetSteerHelpFactor(1.0f);
			}

		}

		/// <summary>
		/// Leaving either auto-brake zone ends the control override and restores the grip settings.
		/// </summary>
		private void OnTriggerExit(Collider other)
		{
			if (playercar)
			{
				if (other.tag == "100" || other.tag == "80")
				{
					overridePlayerControls = false;
					autoBrakeLogic.isAutoBraking = false;
					increaseGrip(true);
				}
			}

		}
		/// <summary>
		/// false sets the zone-entry values (ABS slip 0.8, 9000 on powered wheels, 13000 on
		/// others); true sets the exit values (4000 powered, 15000 others, ABS slip 0.7). Both
		/// overwrite the torques Start cached in BrakeTorques.
		/// </summary>
		private void increaseGrip(bool is_Increasing)
		{
			if (is_Increasing == false)
			{
				this.GetComponent<IRDSCarControllInput>().ABSSlip = 0.8f;
				for (int i = 0; i < idsw.Length; i++)
				{
					if (idsw[i].isPoweredWheel)
					{
						idsw[i].brakeFrictionTorque = 9000.0f;
					}
					else
					{
						idsw[i].brakeFrictionTorque = 13000.0f;
					}
				}

			}


			else
			{
				for (int i = 0; i < idsw.Length; i++)
				{
					if (idsw[i].isPoweredWheel)
					{
						idsw[i].brakeFrictionTorque = 4000.0f;
					}
					else
					{
						idsw[i].brakeFrictionTorque = 15000.0f;
					}
				}
				this.GetComponent<IRDSCarControllInput>().ABSSlip = 0.7f;
			}



		}
		private void OnTriggerEnter(Collider other)
		{
			// Auto-brake zones act only on the player car and only when auto-brake is on; tag
			// "100" caps speed at 27 and tag "80" at 22.
			if (other.tag == "100")
			{
				if (playercar)
				{
					if (autoBrakeLogic.autoBrakeEnabled)
					{
						overridePlayerControls = true;
						autoBrakeLogic.isAutoBraking = true;
						overrideSpeed = 27;
						increaseGrip(false);
					}
				}
			}


			if (other.tag == "80")
			{
				if (playercar)
				{
					if (autoBrakeLogic.autoBrakeEnabled)
					{
						overridePlayerControls = true;
						autoBrakeLogic.isAutoBraking = true;
						overrideSpeed = 22;
						increaseGrip(false);
					}
				}
			}

			if (other.gameObject.layer == 12)
			{
				// A layer 12 trigger saves the AI look-ahead and sets it to 0.3; a layer 13
				// trigger restores the value saved at the last layer 12 entry, which is 0 if none
				// has been hit yet.
				lookAheadMax = GetComponent<IRDSCarControllerAI>().LOOKAHEAD_FACTOR;
				GetComponent<IRDSCarControllerAI>().LOOKAHEAD_FACTOR = 0.3f;
			}
			if (other.gameObject.layer == 13)
			{
				GetComponent<IRDSCarControllerAI>().LOOKAHEAD_FACTOR = lookAheadMax;
			}




			//make pitstop pitstopin mechanism undivided for both player and AIs (same layer trigger system)
			if (other.gameObject.name == ("SectorOne"))
			{
				// SectorOne and layer 10 triggers store the current lap in lapIn, and an AI car
				// whose boxLap matches is sent to the pits.
				lapIn = GetComponent<IRDSCarControllerAI>().GetLap();
				if (!playercar)
				{
					if (lapIn == thisPitStrategy.boxLap)
					{
						goPit = true;
					}
				}
			}
			if (other.gameObject.layer == 10)
			{
				//gets position N% of the lap, if it's less than 100%
				halfway = true;
				lapIn = GetComponent<IRDSCarControllerAI>().GetLap();
				if (playercar == false)
				{
					if (lapIn == thisPitStrategy.boxLap)
					{
						goPit = true;
					}
				}
			}
			if (other.gameObject.layer == 11)
			{
				//gets position N% of the lap, if it has completed 100%
				halfway = false;
				// Advances the lap only if it still equals the lap saved at the layer 10 trigger.
				// After SetLap it no longer matches, so a second layer 11 hit cannot count the lap
				// twice.
				if (GetComponent<IRDSCarControllerAI>().GetLap() == lapIn)
				{
					GetComponent<IRDSCarControllerAI>().SetLap(lapIn + 1);
					if (playercar)
					{
						oH.OnLapChange(lapIn + 1);
					}

				}
			}

			if (other.tag == "drsZone" && playercar)
			{
				// The race DRS trigger disables itself, so it opens DRS only once; the qualifying
				// trigger stays active and can fire every lap.
				other.gameObject.SetActive(false);
				DrsIcon.color = new Color(241f / 255f, 255f / 255f, 0f / 255f, 255f / 255f);
				drsEnabled = true;

			}
			if (other.tag == "drsZoneQuali" && playercar)
			{
				DrsIcon.color = new Color(241f / 255f, 255f / 255f, 0f / 255f, 255f / 255f);
				drsEnabled = true;

			}
			// Any car entering the pit sets isInPit, but only the player car clears it at PitExit.
			if (other.tag == "PitEntrance")
			{
				isInPit = true;
				if (playercar)
				{
					oH.pitWindow.SetActive(true);
				}

			}
			if (other.tag == "PitExit")
			{
				if (playercar)
				{
					doubleLap = true;
					isInPit = false;
					if (playercar)
					{
						// A finished drive-through clears that flag and resets the message flag at
						// index 3 in alreadySaid; a normal stop resets the flags at indexes 0 and
						// 1 instead.
						if (icca.driveThroughPits)
						{
							icca.driveThroughPits = false;
							oH.alreadySaid[3] = false;
						}
						else
						{
							oH.alreadySaid[0] = false;
							oH.alreadySaid[1] = false;
						}
						GetComponent<damageLogic>().DriveThroughTS.PlayReverse();
					}

				}
			}

		}
	}


}
