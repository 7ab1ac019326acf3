/*
 * Runs a two-car race with the player and an AI bot, both spawned from one prefab at two different
 * spawn points. The bot gets extra horsepower that grows with the chosen prize. A countdown
 * coroutine releases both cars. FixedUpdate decides the result once the player reaches the finish
 * line's z position, pays the prize on a win, and then holds both cars braked until the menu scene
 * loads.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Race : MonoBehaviour
{

    public GameObject CarPrefab;
    public AudioSource horn_sound;
    public Transform[]  spawns;
    public GameObject   player;    
    public GameObject   bot;
    public Text         status;
    public bool         Finished;
    public Transform finish;
    public bool Win;

    void Awake()
    {
        // The bot takes spawn 1 when the player has spawn 0, and spawn 0 otherwise, so the two
        // cars never share a spot. This needs at least two spawns.
        int player_spawn = Random.Range(0,spawns.Length);
        int bot_spawn = 0;
        if(player_spawn == 0){
            bot_spawn = 1;
        }
        else{
            bot_spawn = 0;
        }
        player = Instantiate(CarPrefab, spawns[player_spawn].position, spawns[player_spawn].rotation) as GameObject;
        bot = Instantiate(CarPrefab, spawns[bot_spawn].position, spawns[bot_spawn].rotation) as GameObject;
        player.GetComponent<Car>().WaitMode = true;	
        bot.GetComponent<Car>().WaitMode = true; 
        bot.GetComponent<Car>().AI = true;
        StartCoroutine(player.GetComponent<Car>().ShiftUp());
        StartCoroutine(bot.GetComponent<Car>().ShiftUp());
        // The bot is retagged and its camera is turned off, so the tag lookup in TouchControl and
        // the active view both belong to the player.
        bot.GetComponent<Car>().gameObject.tag = "Bot";
        bot.GetComponent<Car>().Cam.gameObject.SetActive(false);
        // The bonus is 2 to 3 times the prize in hundreds, truncated to an int. A prize of 300
        // adds 6 to 9 horsepower to the player's SHP.
        bot.GetComponent<Car>().SHP = player.GetComponent<Car>().SHP + (int)(Random.Range(2f,3f)*((PlayerPrefs.GetInt("Prize"))/100f));

        StartCoroutine(StartRace());
    }

    /// <summary>
    /// The count steps once a second, and the horn sounds on "2", "1" and "Go!". The cars are
    /// released 0.4 seconds after "Go!", and the text clears 1.2 seconds later.
    /// </summary>
    public IEnumerator StartRace()
    {
        status.text = "3";
        yield return new WaitForSeconds(1f);
        horn_sound.Play();
        status.text = "2";
        yield return new WaitForSeconds(1f);
        horn_sound.Play();
        status.text = "1";
        yield return new WaitForSeconds(1f);
        horn_sound.Play();
        status.text = "Go!";
        yield return new WaitForSeconds(0.4f);
        player.GetComponent<Car>().WaitMode = false;	
        bot.GetComponent<Car>().WaitMode = false;
        StartCoroutine(player.GetComponent<Car>().ShiftUp());
        // The bot is put straight into first gear, while the player gets a ShiftUp coroutine.
        bot.GetComponent<Car>().gear = 1;
        bot.GetComponent<Car>().EBrakeValue = 0;
        player.GetComponent<Car>().EBrakeValue = 0;
        yield return new WaitForSeconds(1.2f);
        status.text = string.Empty;
    }

    public IEnumerator WinRace()
    {
        status.text = "You Win!";
        yield return new WaitForSeconds(1f);
        status.text = "+" + PlayerPrefs.GetInt("Prize").ToString() + "$";
        yield return new WaitForSeconds(2f);
        Application.LoadLevelAsync("menu");
    }

    public IEnumerator LoseRace()
    {
        status.text = "You Lose!";
        yield return new WaitForSeconds(2f);
        Application.LoadLevelAsync("menu");
    }

    void FixedUpdate()
    {
        if(!Finished)
        {
            // Only the player crossing the finish ends the race. The bot only has to be further
            // along the z axis at that moment to win.
            if(player.transform.position.z >= finish.position.z)
            {
                // Equal z positions count as a loss. The prize is paid before WinRace shows it, so
                // it is stored even if the scene changes early.
                if(player.transform.position.z > bot.transform.position.z)
                {
                    Win = true;
                    PlayerPrefs.SetInt("Cash",PlayerPrefs.GetInt("Cash") + PlayerPrefs.GetInt("Prize"));
                    StartCoroutine(WinRace());
                }
                else{
                    StartCoroutine(LoseRace());
                }
                player.GetComponent<Car>().WaitMode = true;	
                bot.GetComponent<Car>().WaitMode = true;
                Finished = true;
            }
        }
        else{
            // After the finish, brake and throttle are forced every physics step, so neither the
            // player's input nor the AI can move the cars.
            player.GetComponent<Car>().BrakeValue = 1;
            bot.GetComponent<Car>().BrakeValue = 1;
            player.GetComponent<Car>().ThrottleValue = 0;
            bot.GetComponent<Car>().ThrottleValue = 0;
        }
    }
}
