/*
 * Stores and displays the best attempt count for one level using a fixed PlayerPrefs key. Start
 * selects the cube or avatar Player from a play-mode key, resets its deaths to 0, and loads the
 * record or writes the int.MaxValue sentinel. When the Player enters the trigger, the stored
 * record is reloaded, replaced with deaths + 1 if the run beat it, and shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadBest7 : MonoBehaviour
{
    string click_playerpref_key;
    bool b_first_run;
    public Player player;
    public CheckPlayerOrCube obj;
    int max_value = int.MaxValue;

    void Start()
    {
        // Checked in this order, so the normal-mode cube wins if both keys are set. With no key,
        // the Inspector value is used.
        if (PlayerPrefs.HasKey("PlayNormal"))
        {
            player = obj.PlayerCube.GetComponent<Player>();
        }
        else if (PlayerPrefs.HasKey("PlaySOLBENIX"))
        {
            player = obj.Avatar.GetComponent<Player>();
        }

        // Deaths are reset before the record check, so the provisional best is 1.
        player.deaths = 0;
        click_playerpref_key = "attempts7";
        CheckForPlayerPrefs();
    }

    private void CheckForPlayerPrefs()
    {
        if (PlayerPrefs.HasKey(click_playerpref_key))
        {
            b_first_run = false;
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            // An unfinished level still holds the sentinel. The shown best falls back to 1 while
            // storage is unchanged.
            if (player.bestattempts == max_value)
            {
                player.bestattempts = player.deaths + 1;
            }
        }
        else
        {
            b_first_run = true;
            player.bestattempts = player.deaths + 1;
            // The sentinel makes the first finish always count as a new record.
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

            // Reloads the saved value so the provisional best from Start doesn't affect the
            // comparison.
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            Debug.Log("Current Lowest Clicks : " + player.bestattempts);

            // Stores deaths + 1. With a record of 2, a finish with 0 deaths saves 1, and a finish
            // with 1 death saves 2 again.
            if (player.deaths < player.bestattempts)
            {
                player.bestattempts = player.deaths + 1;
                PlayerPrefs.SetInt(click_playerpref_key, player.bestattempts);
                b_first_run = false;
                print("Best Attempts" + player.bestattempts);
            }
        }

        // Reached for every entering collider. The label is updated only once a record exists.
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
