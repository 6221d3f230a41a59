/*
 * Keeps one level's lowest attempt count across sessions in PlayerPrefs. Start picks the active
 * Player (cube or avatar) from stored mode keys, clears its deaths, and either reads the record or
 * seeds it with int.MaxValue. On reaching the trigger, the run's deaths are compared with the
 * stored record, improvements are saved as deaths + 1, and the result is written to BestAttempts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadBest6 : MonoBehaviour
{
    string click_playerpref_key;
    bool b_first_run;
    public Player player;
    public CheckPlayerOrCube obj;
    int max_value = int.MaxValue;

    void Start()
    {
        // If both mode keys exist, PlayNormal takes priority. If neither exists, player stays as
        // set in the Inspector.
        if (PlayerPrefs.HasKey("PlayNormal"))
        {
            player = obj.PlayerCube.GetComponent<Player>();
        }
        else if (PlayerPrefs.HasKey("PlaySOLBENIX"))
        {
            player = obj.Avatar.GetComponent<Player>();
        }

        // Clearing deaths first makes deaths + 1 equal 1 in CheckForPlayerPrefs.
        player.deaths = 0;
        click_playerpref_key = "attempts6";
        CheckForPlayerPrefs();
    }

    private void CheckForPlayerPrefs()
    {
        if (PlayerPrefs.HasKey(click_playerpref_key))
        {
            b_first_run = false;
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            // A sentinel in storage means the level has not been completed yet, so a provisional
            // best of 1 is used in memory only.
            if (player.bestattempts == max_value)
            {
                player.bestattempts = player.deaths + 1;
            }
        }
        else
        {
            b_first_run = true;
            player.bestattempts = player.deaths + 1;
            // Storing int.MaxValue guarantees the first completion counts as a record.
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

            // Uses the saved record, not the in-memory provisional one, for the comparison.
            player.bestattempts = PlayerPrefs.GetInt(click_playerpref_key);

            Debug.Log("Current Lowest Clicks : " + player.bestattempts);

            // Saves deaths + 1 when better. With a record of 6, a finish with 4 deaths saves 5,
            // and a finish with 6 deaths changes nothing.
            if (player.deaths < player.bestattempts)
            {
                player.bestattempts = player.deaths + 1;
                PlayerPrefs.SetInt(click_playerpref_key, player.bestattempts);
                b_first_run = false;
                print("Best Attempts" + player.bestattempts);
            }
        }

        // Any entering collider reaches this. Text appears only when a record exists.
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
