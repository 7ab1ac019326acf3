/*
 * Spawns the car prefab at this object's position and rotation when the test track loads.
 */
using UnityEngine;

public class TestTrack : MonoBehaviour
{
	public GameObject	CarPrefab;
	public GameObject	car;

	private void Awake()
	{
        SpawnCar();
	}

    public void SpawnCar()
    {
        car = Instantiate(CarPrefab, transform.position, transform.rotation) as GameObject;
    }
}
