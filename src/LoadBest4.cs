/*
 * Tracks the best attempt count for one level in PlayerPrefs and shows it when the player reaches
 * this trigger. Start first picks which Player to use based on a play-mode key, then zeroes its
 * death count and loads or seeds the record. The trigger handler compares the run's deaths with
 * the saved value and stores an improvement.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadBest4 : MonoBehaviour
{
    string click_playerpref_key;
    bool b_first_run;
    public Player player;

    public CheckPlayerOrCube obj;
    int max_value = int.MaxValue;

    void Start()
    {
        // PlayNormal is checked first, so if both keys exist the cube's Player is used. If neither
        // exists, player keeps whatever the Inspector assigned.
        if (PlayerPrefs.HasKey("PlayNormal"))
        {
            player = obj.PlayerCube.GetComponent<Player>();
        }
        else if (PlayerPrefs.HasKey("PlaySOLBENIX"))
        {
            player = obj.Avatar.GetComponent<Player>();
        }

        // Resetting deaths before CheckForPlayerPrefs makes the provisional best equal to 1.
        player.deaths = 0;
        click_playerpref_key = "attempts4";
        CheckForPlayerPrefs();
    }

    private void CheckForPlayerPrefs()
    {
        if (PlayerPrefs.HasKey(click_playerpref_key))
        {
            b_first_run = false;
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            // The sentinel means no completed run has been saved yet, so a provisional best of
            // deaths + 1 is shown instead.
            if (player.bestattempts == max_value)
            {
                player.bestattempts = player.deaths + 1;
            }
        }
        else
        {
            b_first_run = true;
            player.bestattempts = player.deaths + 1;
            // Seeding int.MaxValue lets any first completion be less than the stored record.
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

            // Reloads the saved record so the comparison below ignores the provisional value set
            // in Start.
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            Debug.Log("Current Lowest Clicks : " + player.bestattempts);

            // The saved value is deaths + 1. For example, with a record of 5, finishing with 3
            // deaths saves 4, while finishing with 5 deaths keeps 5.
            if (player.deaths < player.bestattempts)
            {
                player.bestattempts = player.deaths + 1;
                PlayerPrefs.SetInt(click_playerpref_key, player.bestattempts);
                b_first_run = false;
                print("Best Attempts" + player.bestattempts);
            }
        }

        // Reached for any entering collider. The text is shown only when a record exists.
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
