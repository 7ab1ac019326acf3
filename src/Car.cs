/*
 * Simulates one drivable car, player or AI, on Unity wheel colliders and drives its sounds,
 * gauges, camera and paint from the same state. Awake finds the colliders, visual wheels and
 * camera by child path and seeds per-car PlayerPrefs keys prefixed with the object's name, which
 * Start then reads back for paint, rims, gear ratios and tuning power. Each physics step treats
 * the engine sound's pitch as the rev counter, turns throttle, clutch, gear and pitch into wheel
 * torque, brakes and steering, and reads input last, so that input is used on the next step.
 * Shifts are coroutines that hold the clutch for ShiftTime before changing gear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Car : MonoBehaviour {
	//Paintshop
	public Color BodyColor;
	public Color RimsColor;

	//Characteristics
	public AnimationCurve HP;
	public int MaxRPM = 7000;
	public int SHP;
	public int THP;
	public float ShiftTime = 0.05f;
	public float WHP;//Wheel Horse Power
	public int SteerLock = 40;
	public bool AI = false;
	public bool Driveble = true;

	//Sounds
	public AudioSource RevEngineSound;
	public bool Turbo = false;//Is turbo installed?
	public AudioSource TurboSound;
	public AudioSource FullBoostSound;
	public AudioSource BOVSound;
	public AudioSource FullBoostBOVSound;
	public AudioSource BackfireSound;
	private bool BOV_played = false;
	private bool BF_played = false;

	//Breaking
	public GameObject Brakes;

	//Effects
	public ParticleSystem Backfire;

	//Nitro Oxide
	public float NOS_Amount;
	public float NOS_Power;
	public bool NOS_Active = false;

	//Wheeling
	public WheelCollider FL;
	public WheelCollider FR;
	public WheelCollider RL;
	public WheelCollider RR;
	private Transform FLWheel;
	private Transform FRWheel;
	private Transform RLWheel;
	private Transform RRWheel;

	//Physics
	public float speed_factor = 1f;
	public float Speed;
	/// <summary>
	/// Average absolute rpm of the driven axle's two wheels, refreshed at the start of every
	/// physics step.
	/// </summary>
	public float rpm;
	public float rpm_factor = 1f;
	/// <summary>
	/// Ratio per gear: gear n uses gears[n-1] and reverse reuses gears[0]. A larger ratio gives
	/// more power and higher pitch but lowers the wheel rpm of the power cut and the speed where
	/// drag starts. Awake and SetGearBox index at least six entries.
	/// </summary>
	[Range(0, 6)]
	public float[] gears;//Force of each gear.
	public int gear;//Currnet gear
	/// <summary>
	/// Torque split from 0 to 1: front wheels get 1 - DriveTrain and rear wheels get DriveTrain, so
	/// 0.5 gives each wheel WHP * 0.5 * 15. Below 0.5 the rpm reading comes from the front axle.
	/// </summary>
	public float DriveTrain;
	public float ThrottleValue;
	public float BrakeValue;
	public float EBrakeValue;
	public float SteerValue;
	/// <summary>
	/// 1 is fully pressed. Power and pitch tracking scale by 1 - ClutchValue, and FixedUpdate lerps
	/// it back toward 0 every step.
	/// </summary>
	public float ClutchValue;
	Vector3 localVel;
	public bool AutoGearBox = false;

	//External
	public Transform InteriorWheel;
	public Transform Cam;
	Vector3 CamTargetPos;
	public Transform RPM_dash;
	public Transform Speed_dash;
	public bool LaunchControl = false;
	public bool WaitMode = false;//Does not let the car start until player clicks
	
	public MeshRenderer[] body_paints;
	public MeshRenderer[] rims_paints;

	void Awake() {
		FL = transform.Find("FL/Collider").GetComponent<WheelCollider>();
		FR = transform.Find("FR/Collider").GetComponent<WheelCollider>();
		RL = transform.Find("RL/Collider").GetComponent<WheelCollider>();
		RR = transform.Find("RR/Collider").GetComponent<WheelCollider>();

		FLWheel = transform.Find("FL/Wheel");
		FRWheel = transform.Find("FR/Wheel");
		RLWheel = transform.Find("RL/Wheel");
		RRWheel = transform.Find("RR/Wheel");

		// Lowers the center of mass by 0.25 and moves it 0.2 forward, relative to what the
		// Rigidbody computed, which reduces body roll.
		GetComponent<Rigidbody>().centerOfMass += new Vector3(0, -0.25f, 0.2f);


		Cam = transform.Find("CAM");

		CamTargetPos = Cam.localPosition;
		// On the first run for this object name, writes white paint and the inspector gear ratios,
		// then sets NewCar so later runs keep saved tuning. Start reads these keys, so Awake must
		// run first.
		if (PlayerPrefs.GetInt(gameObject.name + "NewCar")!=1) {
			PlayerPrefs.SetFloat(gameObject.name + "BodyColorR", 1f);
			PlayerPrefs.SetFloat(gameObject.name + "BodyColorG", 1f);
			PlayerPrefs.SetFloat(gameObject.name + "BodyColorB", 1f);
			PlayerPrefs.SetFloat(gameObject.name + "RimsColorR", 1f);
			PlayerPrefs.SetFloat(gameObject.name + "RimsColorG", 1f);
			PlayerPrefs.SetFloat(gameObject.name + "RimsColorB", 1f);
			PlayerPrefs.SetInt(gameObject.name + "Wheel0", 1);
			PlayerPrefs.SetFloat(gameObject.name + "Gear1", gears[0]);
			PlayerPrefs.SetFloat(gameObject.name + "Gear2", gears[1]);
			PlayerPrefs.SetFloat(gameObject.name + "Gear3", gears[2]);
			PlayerPrefs.SetFloat(gameObject.name + "Gear4", gears[3]);
			PlayerPrefs.SetFloat(gameObject.name + "Gear5", gears[4]);
			PlayerPrefs.SetFloat(gameObject.name + "Gear6", gears[5]);
			if (gears.Length > 6)
				PlayerPrefs.SetFloat(gameObject.name + "Gear7", gears[6]);
			PlayerPrefs.SetInt(gameObject.name + "NewCar", 1);
		}
	}

	/// <summary>
	/// Reading .material gives each renderer its own material instance, so other objects sharing
	/// the asset keep their color.
	/// </summary>
	public void SetBodyColor(Color color) {
		for (int i = 0; i < body_paints.Length; i++)
			body_paints[i].material.color = color;
		BodyColor = color;
	}

	public void SetRimsColor(Color color) {
		for (int i = 0; i < rims_paints.Length; i++)
			rims_paints[i].material.color = color;
		RimsColor = color;
	}

	/// <summary>
	/// Activates only child number rim in each wheel's WHEEL/Rims/Rims group; an index past the
	/// child count hides every rim.
	/// </summary>
	public void SetRims(int rim) {
		for (int i = 0; i < FLWheel.transform.Find("WHEEL/Rims/Rims").childCount; i++) {
			if (i == rim)
				FLWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(true);
			else FLWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(false);
		}
		for (int i = 0; i < FRWheel.transform.Find("WHEEL/Rims/Rims").childCount; i++) {
			if (i == rim)
				FRWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(true);
			else FRWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(false);
		}
		for (int i = 0; i < RLWheel.transform.Find("WHEEL/Rims/Rims").childCount; i++) {
			if (i == rim)
				RLWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(true);
			else RLWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(false);
		}
		for (int i = 0; i < RRWheel.transform.Find("WHEEL/Rims/Rims").childCount; i++) {
			if (i == rim)
				RRWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(true);
			else RRWheel.transform.Find("WHEEL/Rims/Rims").GetChild(i).gameObject.SetActive(false);
		}
	}

	public void SetGearBox() {
		gears[0] = PlayerPrefs.GetFloat(gameObject.name + "Gear1");
		gears[1] = PlayerPrefs.GetFloat(gameObject.name + "Gear2");
		gears[2] = PlayerPrefs.GetFloat(gameObject.name + "Gear3");
		gears[3] = PlayerPrefs.GetFloat(gameObject.name + "Gear4");
		gears[4] = PlayerPrefs.GetFloat(gameObject.name + "Gear5");
		gears[5] = PlayerPrefs.GetFloat(gameObject.name + "Gear6");
		if (gears.Length > 6)
			gears[6] = PlayerPrefs.GetFloat(gameObject.name + "Gear7");
	}

	/// <summary>
	/// Weighted sum of saved upgrade levels, with missing keys read as 0: Pistons 2 and Turbo 1
	/// give 2*5 + 1*90 = 100.
	/// </summary>
	public void SetPower() {
		THP = PlayerPrefs.GetInt(gameObject.name + "Pistons") * 5 +
			PlayerPrefs.GetInt(gameObject.name + "Exhaust") * 4 +
			PlayerPrefs.GetInt(gameObject.name + "Intake") * 3 +
			PlayerPrefs.GetInt(gameObject.name + "Turbo") * 90 +
			PlayerPrefs.GetInt(gameObject.name + "ECU") * 6;
	}


	void Start() {
		// AI cars shift automatically, are frozen on the X position axis and get each ratio scaled
		// by 0.93 to 1.07 so opponents differ.
		if (AI)
		{
			AutoGearBox = true;
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX;
			for (int i = 0; i < gears.Length; i++)
				gears[i] *= Random.Range(0.93f, 1.07f);
			// Clamping Random.Range(-1, 2) to 0..1 makes each channel 0, 1 or a blend, each about
			// a third of the time.
			SetBodyColor (new Color(Mathf.Clamp(Random.Range(-1f, 2f), 0, 1), Mathf.Clamp(Random.Range(-1f, 2f), 0, 1), Mathf.Clamp(Random.Range(-1f, 2f), 0, 1)));
		}
		else
		{
			SetBodyColor(new Color(PlayerPrefs.GetFloat(gameObject.name + "BodyColorR"), PlayerPrefs.GetFloat(gameObject.name + "BodyColorG"), PlayerPrefs.GetFloat(gameObject.name + "BodyColorB")));
			SetRimsColor(new Color(PlayerPrefs.GetFloat(gameObject.name + "RimsColorR"), PlayerPrefs.GetFloat(gameObject.name + "RimsColorG"), PlayerPrefs.GetFloat(gameObject.name + "RimsColorB")));
			SetRims(PlayerPrefs.GetInt(gameObject.name + "Rims"));
		}
		if (!AI)
		{
			SetGearBox();
			SetPower();
		}
	}

	void FixedUpdate() {
		bool limiter = false;
		if (DriveTrain < 0.5f) {
			rpm = (Mathf.Abs(FL.rpm) + Mathf.Abs(FR.rpm)) / 2;
		} else {
			rpm = (Mathf.Abs(RL.rpm) + Mathf.Abs(RR.rpm)) / 2;
		}

		// Speed is in the game's own units; the steering, drag, clutch and start assist thresholds
		// below all use them.
		Speed = GetComponent<Rigidbody>().velocity.magnitude * 2.4f ;
		localVel = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);

		if (Turbo) {
			// Target volume is ThrottleValue / 2 times (pitch - 0.3), so the whine is silent at or
			// below pitch 0.3.
			TurboSound.volume = Mathf.Lerp (TurboSound.volume, ThrottleValue / 2f * Mathf.Clamp(RevEngineSound.pitch - 0.3f, 0, 10), 0.15f);
			TurboSound.pitch = Mathf.Lerp (TurboSound.pitch, RevEngineSound.pitch, 0.1f);
			FullBoostSound.pitch = TurboSound.pitch * 1.2f;
			// Full boost needs throttle on, clutch under 0.1, turbo volume above 0.16 and pitch
			// above 0.45. Its volume adds volume / 4 to the power multiplier, up to 0.225 at the
			// 0.9 target.
			if (ThrottleValue > 0 && ClutchValue<0.1f) {
				if (TurboSound.volume > 0.16f) {//When turbo is working
					if (RevEngineSound.pitch > 0.45) {//Engine is working, over 3000rpm
						FullBoostSound.volume = Mathf.Lerp (FullBoostSound.volume, 0.9f, 0.04f);//Full boost when the flow is high
					} else {
						FullBoostSound.volume = Mathf.Lerp (FullBoostSound.volume, 0f, 0.2f);
					}
				} else {
					FullBoostSound.volume = Mathf.Lerp (FullBoostSound.volume, 0f, 0.2f);
				}
			} else {
				FullBoostSound.volume = Mathf.Lerp (FullBoostSound.volume, 0f, 0.2f);
			}
			// The blow-off plays once per lift because BOV_played resets whenever throttle
			// returns.
			if (ThrottleValue > 0f) {
				BOV_played = false;
				BF_played = false;
			} else {
				if (!BOV_played) {
					if (TurboSound.pitch > 0.3f) {
						if (RevEngineSound.pitch > 0.9f) {
							FullBoostBOVSound.volume = TurboSound.volume * 4f;
							FullBoostBOVSound.Play ();
						}
						BOVSound.volume = TurboSound.volume * 4f;
						BOVSound.Play ();
						BOV_played = true;
					}
					// Random.Range(0, 10) returns 0 to 9, so each step the backfire fires 4 times
					// in 10.
					if (RevEngineSound.pitch > 0.3f && Random.Range(0,10)>5) {
						Backfire.Emit (1);
						Backfire.transform.GetChild(0).GetComponent<ParticleSystem> ().Emit (1);
						BackfireSound.volume = RevEngineSound.volume;
						BackfireSound.Play ();
					}
				}
			}
		} else {
			TurboSound.volume = 0f;
		}

		RevEngineSound.volume = Mathf.Clamp (RevEngineSound.pitch * 0.9f*(1+ThrottleValue),0.3f,1f);

		// MaxRPM / 7000 is the limiter pitch, 1.0 for the default. The pitch eases toward (1 -
		// clutch) * (1 + rpm / 9) / (145 / ratio): clutch 0.1, ratio 2.9 and rpm 270 give 0.9 * 31
		// / 50 = 0.558.
		if (gear > 0) {//Driveing gears
			if (RevEngineSound.pitch < MaxRPM / 7000f) {
				// Pitch moves here only while ClutchValue is above zero. Throttle then adds
				// ThrottleValue * ClutchValue * 4.4 / 19, so a pressed clutch lets the engine rev
				// beyond what the wheels allow.
				if (ClutchValue > 0f) {
					RevEngineSound.pitch = Mathf.Lerp (RevEngineSound.pitch, Mathf.Clamp ((1f-ClutchValue) * (1 + rpm / 9) / (145f / gears [gear - 1]), 0.1f, MaxRPM/7000f + 0.01f), 0.2f);//Engine pitch curve
					if (RevEngineSound.pitch < MaxRPM / 7000f) {
						RevEngineSound.pitch += ThrottleValue / 19f * ClutchValue * 4.4f;
					} else {//Limiter
						RevEngineSound.volume = 0.3f;
						RevEngineSound.pitch -= 0.15f;
						if (Random.Range (0, 3) == 2 && RevEngineSound.pitch > 0.7f) {
							BackfireSound.volume = TurboSound.volume * 4f;
							BackfireSound.Play ();
						}
					}
				}
			} else {//Limiter
				RevEngineSound.volume = 0.3f;
				RevEngineSound.pitch -= 0.15f;
				limiter = true;
			}
			if (gear >= 0) {
				// Power flows only while 1 + rpm / 10 stays under 150 / ratio times MaxRPM / 7000.
				// Ratio 3 at MaxRPM 7000 cuts power above wheel rpm 490 and applies -30 instead.
				if (1 + (rpm / 10) < (150 / gears [gear - 1]) * (MaxRPM / 7000f)) {
					// Normal output multiplies throttle, 1 - clutch, SHP + THP (+ NOS_Power while
					// NOS_Active), the boost factor, 0.1 + ratio / 6 and the HP curve at current
					// pitch; ratio 3 gives 0.6.
					if (gear == 1) {
						// Start assist skips the curve and scales power by 1 + 1 / (1 + Speed /
						// 2): double at standstill, 1.1 at Speed 18.
						if (Speed > 20) { 
							if (!NOS_Active) {
								WHP = (1f-ClutchValue)*ThrottleValue * (SHP + THP) * (1 + FullBoostSound.volume / 4f) * (0.1f + gears [gear - 1] / 6) * HP.Evaluate (RevEngineSound.pitch);//Power output curve
							} else { 
								WHP = (1f-ClutchValue)*ThrottleValue * (SHP + THP + NOS_Power) * (1 + FullBoostSound.volume / 4f) * (0.1f + gears [gear - 1] / 6) * HP.Evaluate (RevEngineSound.pitch);//Power output curve
							}
						}
						else { 
							WHP = (SHP+THP) * (1+(1f/(1f+Speed/2f))) * (1f-ClutchValue) * ThrottleValue; //Start Assist
						}
					} else if (!NOS_Active)
						WHP = (1f-ClutchValue)*ThrottleValue * (SHP + THP) * (1 + FullBoostSound.volume / 4f) * (0.1f + gears [gear - 1] / 6) * HP.Evaluate (RevEngineSound.pitch);//Power output curve
					else
						WHP = (1f-ClutchValue) * ThrottleValue * (SHP + THP + NOS_Power) * (1 + FullBoostSound.volume / 4f) * (0.1f + gears [gear - 1] / 6) * HP.Evaluate (RevEngineSound.pitch);//Power output curve
				} else if (gear != 0) { WHP = -30f; }//Limiter
			}
		} else if (gear == -1) {
			// Reverse uses the first ratio and the same cut. It yields negative WHP from throttle
			// in manual mode, or from the brake pedal in automatic mode.
			if (1 + (rpm / 10) < (150 / gears [0]) * (MaxRPM / 7000f)) {
				if (!AutoGearBox)
					WHP = -ThrottleValue * (SHP + THP) * (0.1f + gears [0] / 6) * HP.Evaluate (RevEngineSound.pitch);//Power output curve
				else
					WHP = -BrakeValue * (SHP + THP) * (0.1f + gears [0] / 6) * HP.Evaluate (RevEngineSound.pitch);//Power output curve
			}
			else { WHP = -30f; }//Limiter
			RevEngineSound.pitch = Mathf.Lerp (RevEngineSound.pitch, Mathf.Clamp ((1-ClutchValue) * (1 + rpm / 9) / (145f / gears [0]), 0.1f, MaxRPM/7000f + 0.01f), 0.2f);//Engine pitch curve
			if (RevEngineSound.pitch < MaxRPM / 7000f) {
				RevEngineSound.pitch += ThrottleValue / 19f * ClutchValue * 4.4f;
			} else {//Limiter
				RevEngineSound.volume = 0.3f;
				RevEngineSound.pitch -= 0.15f;
				if (Turbo && Random.Range (0, 3) == 2 && RevEngineSound.pitch > 0.7f) {
					BackfireSound.volume = TurboSound.volume * 4f;
					BackfireSound.Play ();
				}
			}
		} else {
			WHP = 0f;
			if (!LaunchControl) {
				if (RevEngineSound.pitch < MaxRPM / 7000f) {
					if (RevEngineSound.pitch > 0.1f) {
						RevEngineSound.pitch += ThrottleValue / 19f - 0.01f;
					} else {
						RevEngineSound.pitch += ThrottleValue / 19f;
					}
				} else {//Limiter
					RevEngineSound.volume = 0.3f;
					RevEngineSound.pitch -= 0.15f;
				}
			} else if (RevEngineSound.pitch < 0.75f) {
				// Launch control revs more slowly (throttle / 25) and holds the pitch near 0.75,
				// with a 1 in 3 backfire chance on each cut.
				if (RevEngineSound.pitch > 0.1f) {
					RevEngineSound.pitch += ThrottleValue / 25f - 0.01f;
				} else {
					RevEngineSound.pitch += ThrottleValue / 25f;
				}
			} else {
				RevEngineSound.volume = 0.3f;
				RevEngineSound.pitch -= 0.13f;
				if (Random.Range (0, 3) == 2) {
					Backfire.Emit(1);
					Backfire.transform.GetChild(0).GetComponent<ParticleSystem>().Emit(1);
					BackfireSound.volume = RevEngineSound.volume;
					BackfireSound.Play ();
				}
			}
		}

		Brakes.SetActive (BrakeValue > 0f);
		// Above local forward speed 2, braking also pushes the body back with 10000 * BrakeValue
		// and pitches it with 4000 * BrakeValue.
		if (localVel.z > 2) {
			GetComponent<Rigidbody> ().AddForce (transform.forward * -(10000f * BrakeValue));
			GetComponent<Rigidbody> ().AddTorque (transform.right * (4000f * BrakeValue));
		}

		// Steering eases toward SteerValue * SteerLock / (1 + Speed / 35), so the lock is halved
		// at Speed 35 and clamped to plus or minus SteerLock.
		FL.steerAngle = Mathf.Clamp (Mathf.Lerp (FL.steerAngle, (SteerValue * SteerLock)/(1+Speed/35), 0.25f), -SteerLock, SteerLock);
		FR.steerAngle = Mathf.Clamp (Mathf.Lerp (FR.steerAngle, (SteerValue * SteerLock)/(1+Speed/35), 0.25f), -SteerLock, SteerLock);
		if(!AI) {
			InteriorWheel.localEulerAngles = new Vector3 (0, FL.steerAngle * 6, 0);
			RPM_dash.localEulerAngles = new Vector3 (0, (RevEngineSound.pitch) * 170f * rpm_factor, 0);
			Speed_dash.localEulerAngles = new Vector3 (0, Speed * 1.3f * speed_factor, 0);
		}
		// At or above Speed 110 / ratio a 20000 drag force applies, so ratio 2 tops out near Speed
		// 55.
		if (gear > 0) {
			if (Speed >= (110f / gears [gear - 1]))
				GetComponent<Rigidbody> ().AddForce (transform.forward * -20000f);
		}

		if (Speed < 20) {
			ClutchValue = Mathf.Lerp(ClutchValue, 0, 0.09f);
		}
		else {
			ClutchValue = Mathf.Lerp(ClutchValue, 0, 0.4f);
		}

		FL.motorTorque = WHP * (1-DriveTrain) * 15;
		FR.motorTorque = WHP * (1-DriveTrain) * 15;
		RL.motorTorque = WHP * DriveTrain * 15;
		RR.motorTorque = WHP * DriveTrain * 15;

		if (!AutoGearBox) {
			FL.brakeTorque = BrakeValue * 500;
			FR.brakeTorque = BrakeValue * 500;
			RL.brakeTorque = BrakeValue * 500 + EBrakeValue * 5000f;
			RR.brakeTorque = BrakeValue * 500 + EBrakeValue * 5000f;
		} else {
			// While rolling forward, the pedal brakes harder and leaves reverse. Once stopped, the
			// pedals choose the gear: throttle selects first, and brake alone selects reverse.
			if (localVel.z > 0.1f) {
				FL.brakeTorque = BrakeValue * 3200;
				FR.brakeTorque = BrakeValue * 3200;
				RL.brakeTorque = BrakeValue * 1000 + EBrakeValue * 5000f;
				RR.brakeTorque = BrakeValue * 1000 + EBrakeValue * 5000f;
				if (gear < 0) {gear = 1;}
			} else {
				FL.brakeTorque = 0f;
				FR.brakeTorque = 0f;
				RL.brakeTorque = 0f + EBrakeValue * 5000f;
				RR.brakeTorque = 0f + EBrakeValue * 5000f;
				if (ThrottleValue == 0) {
					if (BrakeValue > 0) {
						gear = -1;
					}
				} else {
					gear = 1;
				}
			}
		}
		// This overwrites the pedal and handbrake torques for this step and splits the brake by
		// DriveTrain.
		if (limiter) {//Limiter brake, set after the pedals so that they do not undo it
			FL.brakeTorque = (1f-DriveTrain) * 2000f;
			FR.brakeTorque = (1f-DriveTrain) * 2000f;
			RL.brakeTorque = DriveTrain * 2000f;
			RR.brakeTorque = DriveTrain * 2000f;
		}

		// Upshifts trigger at MaxRPM / 7100, just under the limiter, and downshifts happen off
		// throttle below half that. The clutch < 0.1 check waits out a running shift: after an
		// upshift at Speed 20 or more, 0.2 falls to 0.12 and then 0.072.
		if (!WaitMode) {
			if (AutoGearBox) {
				if (ClutchValue < 0.1f) {
					if (RevEngineSound.pitch > MaxRPM / 7100f) {
						StartCoroutine (ShiftUp ());
					}
					if (ThrottleValue < 0.1f) {
						if (gear > 0 && RevEngineSound.pitch < MaxRPM / 7100f / 2f) {
							StartCoroutine (ShiftDown ());
						}
					}
				}
			}
		} else {
			EBrakeValue = 1f;
			gear = 0;
		}

		// Windows reads keyboard axes, while iPhone and Android set only steering; other platforms
		// read no input here. AI runs full throttle.
		if (!AI) {
			if (Driveble) {
				if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {//Windows
					PC_Control ();
				}
				if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {//Mobile
					Mobile_Control ();
				}
			} else {
				ThrottleValue = 0f;
				BrakeValue = 0f;
				EBrakeValue = 1f;
				SteerValue = 0f;
			}
		} else {
			ThrottleValue = 1f;
		}

		// Holding the right mouse button orbits the camera. Otherwise it eases back with z set to
		// Speed / 120, yaws with sideslip clamped to ±90, and faces backward in reverse.
		if (!Input.GetMouseButton (1)) {
			Cam.transform.localPosition = Vector3.Lerp (Cam.transform.localPosition, new Vector3 (CamTargetPos.x, CamTargetPos.y, 0 + Speed / 120f), 0.1f);
			if (gear != -1) {
				Cam.transform.localEulerAngles = new Vector3(0, Mathf.Clamp(localVel.x / (1 + Mathf.Abs(localVel.z)) * 25f, -90f, 90f), 0);
			} else {
				Cam.transform.localEulerAngles = new Vector3(0, 180f, 0);
			}
		} else {
			Cam.transform.Rotate (0, Input.GetAxis ("Mouse X") * 5f, 0);
		}

		// Spin this step is rpm / 60 * 360 * deltaTime degrees: 600 rpm over 0.02 s gives 72.
		FLWheel.Rotate (FL.rpm / 60 * 360 * Time.deltaTime, 0, 0);
		FLWheel.localEulerAngles = new Vector3 (FLWheel.localEulerAngles.x, FL.steerAngle - FLWheel.localEulerAngles.z, FLWheel.localEulerAngles.z);//Fix for loosing some force when steering

		FRWheel.Rotate (FR.rpm / 60 * 360 * Time.deltaTime, 0, 0);
		FRWheel.localEulerAngles = new Vector3 (FRWheel.localEulerAngles.x, FR.steerAngle - FRWheel.localEulerAngles.z, FRWheel.localEulerAngles.z);//Fix for loosing some force when steering

		RLWheel.Rotate (RL.rpm / 60 * 360 * Time.deltaTime, 0, 0);
		RRWheel.Rotate (RR.rpm / 60 * 360 * Time.deltaTime, 0, 0);

		ApplyLocalPositionToVisuals (FL);
		ApplyLocalPositionToVisuals (FR);
		ApplyLocalPositionToVisuals (RL);
		ApplyLocalPositionToVisuals (RR);
	}

	/// <summary>
	/// One-shot keys are read here because GetKeyDown is true only on the frame of the press.
	/// </summary>
	void Update() {
		if (!AI) {
			if (Input.GetKeyDown (KeyCode.LeftShift)) {//Shift Up
				StartCoroutine (ShiftUp ());
			}
			if (Input.GetKeyDown (KeyCode.LeftControl)) {//Shift Down
				StartCoroutine (ShiftDown ());
			}
			if (Input.GetKeyDown (KeyCode.L)) {//Launch Control
				LaunchControl = !LaunchControl;
			}
			if (Input.GetKeyDown (KeyCode.UpArrow) && Speed < 10) {//Legal Launch
				ClutchValue = 1;
			}
			if (Input.GetKeyDown (KeyCode.G)) {//AutoGearBox
				AutoGearBox = !AutoGearBox;
			}
		}
	}

	/// <summary>
	/// After ShiftTime the gear rises, capped at gears.Length, the highest value gears[gear - 1]
	/// accepts. The clutch is then left at 0.2 above pitch 0.7, otherwise at 1 for FixedUpdate to
	/// release.
	/// </summary>
	public IEnumerator ShiftUp()//Shifting Up
	{
		ClutchValue = 1f;
		if (Turbo) {
			if (!BOV_played) {
				if (Random.Range (0, 10) > 2) {
					Backfire.Emit (1);
					Backfire.transform.GetChild(0).GetComponent<ParticleSystem> ().Emit (1);
					BackfireSound.volume = RevEngineSound.volume;
					BackfireSound.Play ();
				}
			}
			TurboSound.volume = 0f;
		}
		RevEngineSound.volume = 0.4f;
		yield return new WaitForSeconds(ShiftTime);
		if (gear < gears.Length)
			gear++;
		if (RevEngineSound.pitch > 0.7f) {
			ClutchValue = 0.2f;
		} else {
			ClutchValue = 1f;
		}
	}

	/// <summary>
	/// Steps down through neutral to a floor of reverse (-1) and leaves the clutch fully pressed.
	/// </summary>
	public IEnumerator ShiftDown()//Shifting down
	{
		ClutchValue = 1f;
		yield return new WaitForSeconds(ShiftTime);
		if (RevEngineSound.pitch > 0.7f && Random.Range (0, 10) > 2) {
			Backfire.Emit (1);
			Backfire.transform.GetChild(0).GetComponent<ParticleSystem> ().Emit (1);
			BackfireSound.volume = RevEngineSound.volume;
			BackfireSound.Play ();
		}
		if (gear > -1)
			gear--;
		ClutchValue = 1f;
		RevEngineSound.volume = 0.3f;
	}

	public void Mobile_Control() {
		SteerValue = Mathf.Clamp (Input.acceleration.x * 1.5f, -1f, 1f);
	}

	/// <summary>
	/// The Vertical axis is split so throttle and brake are never both nonzero; Space presses the
	/// handbrake and clutch.
	/// </summary>
	public void PC_Control() {
		if (Input.GetAxis("Vertical") > 0) {//throttling
			ThrottleValue = Input.GetAxis("Vertical"); 
			BrakeValue = 0;
		} else {//braking
			ThrottleValue = 0;
			if (Input.GetAxis ("Vertical") < 0) {
				BrakeValue = -Input.GetAxis ("Vertical");
			} else {
				BrakeValue = 0;
			}
		}
		if (Input.GetKey (KeyCode.Space)) {//E-Brake
			ClutchValue = 1f;
			EBrakeValue = 1f;
		} else if (!WaitMode) {//Wait mode keeps its handbrake
			EBrakeValue = 0;
		}
		SteerValue = Input.GetAxis("Horizontal");
	}

	/// <summary>
	/// Copies only the collider's world position onto the sibling Wheel; rotation comes from the
	/// Rotate calls in FixedUpdate.
	/// </summary>
	void ApplyLocalPositionToVisuals(WheelCollider collider) {
		Transform visualWheel = collider.transform.parent.transform.Find("Wheel");

		Vector3 position;
		Quaternion rotation;
		collider.GetWorldPose(out position, out rotation);

		visualWheel.transform.position = position;
	}
}
