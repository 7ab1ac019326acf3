using UnityEngine;

public class CamManager : MonoBehaviour
{
    public Car car;
    public int view;

    void Start()
    {
        // Needs a Player-tagged car when Start runs, as TouchControl and Dash do.
        car = GameObject.FindGameObjectWithTag("Player").GetComponent<Car>();
    }

    public void ChangeView()
    {
        // The views are the children of the car's CAM. One is active at a time, and after the last
        // the first comes back.
        view = (view + 1) % car.Cam.childCount;
        for (int i = 0; i < car.Cam.childCount; i++)
        {
            car.Cam.GetChild(i).gameObject.SetActive(i == view);
        }
    }
}
