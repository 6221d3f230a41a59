/*
 * Keeps a fewest-attempts record for one level under the PlayerPrefs key "attempts11". Start picks
 * the Player by play mode, zeroes its deaths and loads the record, storing int.MaxValue as a
 * no-record marker on first run. Entering the trigger saves deaths plus one when that is lower,
 * then shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadBest11 : MonoBehaviour
{

	private string click_playerpref_key;
	private int max_value = int.MaxValue;
	private bool b_first_run;
	public Player player;
    public CheckPlayerOrCube obj;

	// Use this for initialization
	void Start ()
	{

        // With neither mode key set, the player assigned in the Inspector is kept.
        if (PlayerPrefs.HasKey("PlayNormal"))
        {
            player = obj.PlayerCube.GetComponent<Player>();
        }
        else if (PlayerPrefs.HasKey("PlaySOLBENIX"))
        {
            player = obj.Avatar.GetComponent<Player>();
        }
        player.deaths = 0;
		click_playerpref_key = "attempts11";	
		CheckForPlayerPrefs ();
	}

	void CheckForPlayerPrefs()
	{


		if (PlayerPrefs.HasKey (click_playerpref_key)) {
			b_first_run = false;	

			this.player.bestattempts = PlayerPrefs.GetInt (click_playerpref_key);


			if (player.bestattempts == max_value) {
				player.bestattempts = player.deaths + 1;
			}
		}else {
			b_first_run = true;

			this.player.bestattempts = player.deaths + 1;

		        PlayerPrefs.SetInt(click_playerpref_key, max_value);
		}
	}

	// Update is called once per frame
	void Update ()
	{

	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag == "Player") {
			print ("Entered");
			this.player.bestattempts = PlayerPrefs.GetInt (click_playerpref_key);

			Debug.Log ("Current Lowest Clicks : " + this.player.bestattempts);
			// Stored 5 with 3 deaths: 3 < 5, so 4 is saved. A tie rewrites the same value, and the
			// int.MaxValue marker is always beaten.
			if (player.deaths < this.player.bestattempts) {
				this.player.bestattempts = player.deaths + 1;	

				PlayerPrefs.SetInt (click_playerpref_key, this.player.bestattempts);
				b_first_run = false;
				print ("Best Attempts" + this.player.bestattempts);
			}

		}


		// This runs for any entering collider, not only one tagged Player.
		if (b_first_run) {
			Debug.Log ("No Best Record");

		} else {

			player.BestAttempts.text = "" + this.player.bestattempts;
		}
	}
}
