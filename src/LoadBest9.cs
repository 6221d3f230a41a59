/*
 * Loads, updates and shows the best attempt count for one level under its own PlayerPrefs key.
 * Start picks the cube or avatar Player according to a saved mode key, clears its deaths, and
 * either reads the stored record or seeds the int.MaxValue sentinel. Entering the trigger as the
 * Player rereads the record, stores deaths + 1 when this run beats it, and updates BestAttempts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadBest9 : MonoBehaviour
{
    string click_playerpref_key;
    bool b_first_run;
    public Player player;
    public CheckPlayerOrCube obj;
    int max_value = int.MaxValue;

    void Start()
    {
        // PlayNormal is tested first, so the cube wins when both keys exist. With neither key,
        // player keeps its Inspector value.
        if (PlayerPrefs.HasKey("PlayNormal"))
        {
            player = obj.PlayerCube.GetComponent<Player>();
        }
        else if (PlayerPrefs.HasKey("PlaySOLBENIX"))
        {
            player = obj.Avatar.GetComponent<Player>();
        }

        // Deaths are reset before the record is read, so the provisional best is 1.
        player.deaths = 0;
        click_playerpref_key = "attempts9";
        CheckForPlayerPrefs();
    }

    private void CheckForPlayerPrefs()
    {
        if (PlayerPrefs.HasKey(click_playerpref_key))
        {
            b_first_run = false;
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            // A stored sentinel means no finish has been saved, so the in-memory best becomes 1
            // while storage is unchanged.
            if (player.bestattempts == max_value)
            {
                player.bestattempts = player.deaths + 1;
            }
        }
        else
        {
            b_first_run = true;
            player.bestattempts = player.deaths + 1;
            // Seeding the sentinel makes the first finish always set a record.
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

            // Reloads from storage so the comparison ignores the provisional best from Start.
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            Debug.Log("Current Lowest Clicks : " + player.bestattempts);

            // Saves deaths + 1 when better. With a record of 7, 3 deaths saves 4, and 7 deaths
            // leaves 7.
            if (player.deaths < player.bestattempts)
            {
                player.bestattempts = player.deaths + 1;
                PlayerPrefs.SetInt(click_playerpref_key, player.bestattempts);
                b_first_run = false;
                print("Best Attempts" + player.bestattempts);
            }
        }

        // Runs for every entering collider. The label is set only after a record exists.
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
