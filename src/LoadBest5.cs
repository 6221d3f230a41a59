/*
 * Saves and shows a per-level best attempt count under its own PlayerPrefs key. On Start it
 * chooses the cube or avatar Player from stored play-mode keys, zeroes that player's deaths, and
 * reads or seeds the record. Entering the trigger as the Player reloads the record, stores deaths
 * + 1 when that improves it, and updates the BestAttempts text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadBest5 : MonoBehaviour
{
    string click_playerpref_key;
    bool b_first_run;
    public Player player;
    public CheckPlayerOrCube obj;
    int max_value = int.MaxValue;

    void Start()
    {
        // The normal-mode key wins when both are present. With neither key present, the
        // Inspector-assigned player is kept.
        if (PlayerPrefs.HasKey("PlayNormal"))
        {
            player = obj.PlayerCube.GetComponent<Player>();
        }
        else if (PlayerPrefs.HasKey("PlaySOLBENIX"))
        {
            player = obj.Avatar.GetComponent<Player>();
        }

        // Zeroed before CheckForPlayerPrefs, so any provisional best it sets is 1.
        player.deaths = 0;
        click_playerpref_key = "attempts5";
        CheckForPlayerPrefs();
    }

    private void CheckForPlayerPrefs()
    {
        if (PlayerPrefs.HasKey(click_playerpref_key))
        {
            b_first_run = false;
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            // When the stored value is the sentinel, no completion has been saved yet. The
            // in-memory best becomes 1 while the stored value is left alone.
            if (player.bestattempts == max_value)
            {
                player.bestattempts = player.deaths + 1;
            }
        }
        else
        {
            b_first_run = true;
            player.bestattempts = player.deaths + 1;
            // The sentinel makes the first completed run always compare as better than the record.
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

            // Overwrites the provisional best with the saved one before comparing.
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            Debug.Log("Current Lowest Clicks : " + player.bestattempts);

            // deaths < record saves deaths + 1. With a record of 3, 1 death saves 2, and 2 deaths
            // saves 3 again.
            if (player.deaths < player.bestattempts)
            {
                player.bestattempts = player.deaths + 1;
                PlayerPrefs.SetInt(click_playerpref_key, player.bestattempts);
                b_first_run = false;
                print("Best Attempts" + player.bestattempts);
            }
        }

        // Runs for every collider that enters. The label changes only once a record exists.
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
