/*
 * Connects on-screen buttons to the car tagged "Player": value setters feed its inputs, and the
 * gear and view buttons start its coroutines or call the camera manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchControl : MonoBehaviour
{
    public Car car;
    public CamManager cam_manager;
    public bool Pause;
    public GameObject PauseMenu;

    void Start()
    {
        // Race retags its bot as "Bot" in Awake, so by this point the tag lookup finds the
        // player's car.
        car = GameObject.FindGameObjectWithTag("Player").GetComponent<Car>();
    }

    /// <summary>
    /// The button passes an int, which is stored as the Car's input value.
    /// </summary>
    public void SetThrottle(int v)
    {
        car.ThrottleValue = v;
    }
    public void SetBrake(int v)
    {
        car.BrakeValue = v;
    }
    public void SetEbrake(int v)
    {
        car.EBrakeValue = v;
    }
    public void SetAxis(int v)
    {
        car.SteerValue = v;
    }
    public void ShiftUp()
    {
        StartCoroutine(car.ShiftUp());
    }
    public void ShiftDown()
    {
        StartCoroutine(car.ShiftDown());
    }
    public void ChangeView()
    {
        cam_manager.ChangeView();
    }

    public void SetPause()
    {
        // Each press toggles the flag and shows or hides the pause panel to match it.
        Pause = !Pause;
        PauseMenu.SetActive(Pause);
    }

    public void BackToMenu()
    {
        Application.LoadLevel("menu");
    }
}
