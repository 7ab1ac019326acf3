/*
 * Mirrors the Player-tagged car's speed, throttle, engine pitch and gear onto UI text and bars on
 * every physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dash : MonoBehaviour {
	public Car car;
	public Text speed;
	public Text power;
	public Text gear;
	public RectTransform power_band;
	public RectTransform rpm_arrow;

	void Start () {
		car = GameObject.FindGameObjectWithTag ("Player").GetComponent<Car> ();
	}

	void FixedUpdate () {
		speed.text = (car.Speed*1.4f).ToString("F0");
		// Bar height eases toward 2 + throttle * 29; the needle turns 170 degrees per unit of
		// pitch from 133.
		power_band.sizeDelta = new Vector2 (power_band.sizeDelta.x, Mathf.Lerp(power_band.sizeDelta.y, 2 + car.ThrottleValue*29, 0.15f));
		rpm_arrow.localEulerAngles = new Vector3(0, 0, 133  - car.RevEngineSound.pitch * 170f);
		if (car.gear > 0) {
			gear.text = car.gear.ToString ();
		} else if (car.gear < 0) {
			gear.text = "R";
		} else {
			gear.text = "N";
		}
	}
}
