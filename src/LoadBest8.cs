/*
 * Persists a per-level best attempt count in PlayerPrefs and shows it at the level's end trigger.
 * Start resolves which Player object is active from stored mode keys, zeroes its deaths, and reads
 * or seeds the record under the level key. The trigger handler reloads that record, saves deaths +
 * 1 when the run improves on it, and writes the value to the BestAttempts text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadBest8 : MonoBehaviour
{
    string click_playerpref_key;
    bool b_first_run;
    public Player player;
    public CheckPlayerOrCube obj;
    int max_value = int.MaxValue;

    void Start()
    {
        // The normal-mode key is checked first and wins if both are set. Without either key, the
        // Inspector-assigned player remains.
        if (PlayerPrefs.HasKey("PlayNormal"))
        {
            player = obj.PlayerCube.GetComponent<Player>();
        }
        else if (PlayerPrefs.HasKey("PlaySOLBENIX"))
        {
            player = obj.Avatar.GetComponent<Player>();
        }

        // Zeroing deaths here makes the provisional best in CheckForPlayerPrefs equal to 1.
        player.deaths = 0;
        click_playerpref_key = "attempts8";
        CheckForPlayerPrefs();
    }

    private void CheckForPlayerPrefs()
    {
        if (PlayerPrefs.HasKey(click_playerpref_key))
        {
            b_first_run = false;
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            // The sentinel marks a level never completed. A best of 1 is shown in memory while the
            // stored sentinel stays.
            if (player.bestattempts == max_value)
            {
                player.bestattempts = player.deaths + 1;
            }
        }
        else
        {
            b_first_run = true;
            player.bestattempts = player.deaths + 1;
            // int.MaxValue is stored so any first completion beats it.
            PlayerPrefs.SetInt(click_playerpref_key, max_value);
        }
    }
    void Update()
    {

    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            print("Entered");

            // The comparison below uses this reloaded record, not Start's provisional value.
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            Debug.Log("Current Lowest Clicks : " + player.bestattempts);

            // A better run saves deaths + 1. With a stored record of 8, 5 deaths saves 6, and 8
            // deaths keeps 8.
            if (player.deaths < player.bestattempts)
            {
                player.bestattempts = player.deaths + 1;
                PlayerPrefs.SetInt(click_playerpref_key, player.bestattempts);
                b_first_run = false;
                print("Best Attempts" + player.bestattempts);
            }
        }

        // Any collider entering reaches here. Text is written only when a record exists.
        if (b_first_run)
        {
            Debug.Log("No Best Record");
        }
        else
        {
            player.BestAttempts.text = "" + player.bestattempts;
        }
    }
}
