/*
 * Keeps the lowest death-based attempt count for one level in PlayerPrefs under a fixed key, and
 * shows it on the player's BestAttempts text when the end trigger is entered. Start resets the
 * death count and loads or seeds the stored record. The trigger handler compares the current run
 * against the stored value and saves any improvement.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadBest3 : MonoBehaviour
{
    string click_playerpref_key;
    bool b_first_run;
    public Player player;

    /// <summary>
    /// Sentinel stored on first run meaning no record yet: any real death count compares below
    /// it.
    /// </summary>
    int max_value = int.MaxValue;

    void Start()
    {
        // Deaths are zeroed before the record is read, so the provisional best computed below is
        // 1.
        player.deaths = 0;
        click_playerpref_key = "attempts3";
        CheckForPlayerPrefs();
    }

    private void CheckForPlayerPrefs()
    {
        if (PlayerPrefs.HasKey(click_playerpref_key))
        {
            b_first_run = false;
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            // A stored sentinel means the level was never finished. The shown best becomes deaths
            // + 1 = 1, while the stored value stays the sentinel.
            if (player.bestattempts == max_value)
            {
                player.bestattempts = player.deaths + 1;
            }
        }
        else
        {
            b_first_run = true;
            player.bestattempts = player.deaths + 1;
            // On first run the sentinel is stored, so the first completion always counts as a new
            // record.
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

            // Rereads the stored value here, so the comparison uses the saved record rather than
            // the provisional value set in Start.
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            Debug.Log("Current Lowest Clicks : " + player.bestattempts);

            // Stores deaths + 1. With a record of 4, a run with 2 deaths saves 3, a run with 3
            // deaths saves 4 again, and a run with 4 deaths saves nothing.
            if (player.deaths < player.bestattempts)
            {
                player.bestattempts = player.deaths + 1;
                PlayerPrefs.SetInt(click_playerpref_key, player.bestattempts);
                b_first_run = false;
                print("Best Attempts" + player.bestattempts);
            }
        }

        // Runs for every collider that enters, not only the Player. The text is written only once
        // a record exists, either from an earlier run or from the save just above.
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
