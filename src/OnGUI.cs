/*
 * Drives the title menu: button handlers switch which panels are active, play the tap clip and
 * load level scenes. Play and PlaySOLBENIX record the chosen mode in PlayerPrefs before opening
 * world selection. Navigation runs from the title to world selection, then to a world's level
 * panel, then to an intro animation or a scene load, with BacktoMainMenu and BackToChapterSelect
 * stepping back. Settings, controls and credits branch off the title, and the handlers that leave
 * or return to the title clear or restore CheckSOLBENIX. The handlers that play the tap clip need
 * an AudioSource on this object, and nothing is null-checked.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Menu controller expected on "Main Camera", where ConnectSOLBENIX finds it. CheckSOLBENIX is true while
/// the title screen shows and false in world select or settings, which makes ConnectSOLBENIX hide its
/// SOLBENIX panels.
/// </summary>
public class OnGUI : MonoBehaviour {

	public GameObject WorldSelectionScreen;
	public AudioClip tap;
	public GameObject FlummoxTitle;
	public GameObject Maze;
	public GameObject World1Levels;
	public GameObject World2Levels;
	public GameObject World3Levels;
	public GameObject PlayButton;
	public GameObject SOLBENIXPlayButton;
	public bool CheckSOLBENIX;
	public GameObject World1Intro;
	public GameObject World2Intro;
	public GameObject World3Intro;
	public GameObject CubeParticle;
	public GameObject CloudParticle;
	public GameObject DustStorm;
	public GameObject SettingsMenu;
	public GameObject SettingsButton;
	public GameObject SoundOn;
	public GameObject SoundOff;
	public GameObject Credits;
	public GameObject SettingsBackButton;
	public GameObject ControlsSensitivityPanel;


	// Use this for initialization
	void Start () 
	{
		// Start hides only these four panels; the world level panels and intro objects keep
		// whatever active state the scene gives them.
		WorldSelectionScreen.SetActive (false);
		SettingsMenu.SetActive (false);
		Credits.SetActive (false);
		ControlsSensitivityPanel.SetActive (false);
	}
	public void Play ()
	{
		// PlayNormal and PlaySOLBENIX act as one mode flag: setting one deletes the other, so a
		// later reader sees only the most recent choice.
		PlayerPrefs.SetInt ("PlayNormal", 1);
		PlayerPrefs.DeleteKey ("PlaySOLBENIX");
		GetComponent<AudioSource> ().PlayOneShot (tap);
		WorldSelectionScreen.SetActive (true); 
		FlummoxTitle.SetActive (false);
		Maze.SetActive (false);
		WorldSelectionScreen.GetComponent<Animation> ().Play ("ScrollWorldSelect");
		PlayButton.SetActive (false);
		SettingsButton.SetActive (false);
		// False makes ConnectSOLBENIX hide its connect, SOLBENIX play and user info panels.
		CheckSOLBENIX = false;
	} 
	/// <summary>
	/// Same screen change as Play with the two mode keys swapped, so a change to the screen steps
	/// usually belongs in both.
	/// </summary>
	public void PlaySOLBENIX ()
	{
		PlayerPrefs.SetInt ("PlaySOLBENIX", 1);
		PlayerPrefs.DeleteKey ("PlayNormal");
		GetComponent<AudioSource> ().PlayOneShot (tap);
		WorldSelectionScreen.SetActive (true); 
		FlummoxTitle.SetActive (false);
		Maze.SetActive (false);
		WorldSelectionScreen.GetComponent<Animation> ().Play ("ScrollWorldSelect");
		PlayButton.SetActive (false);
		SettingsButton.SetActive (false);
		CheckSOLBENIX = false;
	} 
	/// <summary>
	/// Each WorldNSelect shows that world's level panel, plays the clip of the same name and hides
	/// world selection; the three differ only in the panel used.
	/// </summary>
	public void World1Select ()
	{
		GetComponent<AudioSource> ().PlayOneShot (tap);
		World1Levels.SetActive (true);
		World1Levels.GetComponent<Animation>().Play("World1Levels");
		WorldSelectionScreen.SetActive (false);
	}
	public void World2Select ()
	{
		GetComponent<AudioSource> ().PlayOneShot (tap);
		World2Levels.SetActive (true);
		World2Levels.GetComponent<Animation>().Play("World2Levels");
		WorldSelectionScreen.SetActive (false);
	}
	public void World3Select ()
	{
		GetComponent<AudioSource> ().PlayOneShot (tap);
		World3Levels.SetActive (true);
		World3Levels.GetComponent<Animation>().Play("World3Levels");
		WorldSelectionScreen.SetActive (false);
	}
	/// <summary>
	/// Builds the scene name from the button's integer, e.g. level 3 gives "Level3"; World2 and
	/// World3 use the prefixes W2_Level and W3_Level instead.
	/// </summary>
	public void World1 (int level)
	{
		GetComponent<AudioSource> ().PlayOneShot (tap);
		Debug.Log ("Enter Word1 Level1");
		// Application.LoadLevel replaces the current scene, so this menu's panel state is gone
		// afterwards while PlayerPrefs values such as the mode key remain.
		Application.LoadLevel ("Level" + level);
	}
	public void World2 (int level)
	{
	  Debug.Log ("Enter Word2 Level1");
		
		GetComponent<AudioSource> ().PlayOneShot (tap);
		Application.LoadLevel ("W2_Level" + level);
	}
	public void World3 (int level)
	{
	  Debug.Log ("Enter Word3 Level1");
		
		GetComponent<AudioSource> ().PlayOneShot (tap);
		Application.LoadLevel ("W3_Level" + level);
	}
	public void BacktoMainMenu()
	{
		GetComponent<AudioSource> ().PlayOneShot (tap);
		FlummoxTitle.SetActive (true);
		Maze.SetActive (true);
		WorldSelectionScreen.SetActive (false);
		PlayButton.SetActive (true);
		SettingsButton.SetActive (true);
		// True so ConnectSOLBENIX shows the title-screen SOLBENIX buttons again.
		CheckSOLBENIX = true;
	}
	/// <summary>
	/// Hides all three level panels, whichever one is open, and replays the scroll clip;
	/// CheckSOLBENIX stays false, so the SOLBENIX panels stay hidden.
	/// </summary>
	public void BackToChapterSelect()
	{
		GetComponent<AudioSource> ().PlayOneShot (tap);
		World1Levels.SetActive (false);//World1Levels
		World2Levels.SetActive (false);
		World3Levels.SetActive (false);
		WorldSelectionScreen.SetActive (true);   
		WorldSelectionScreen.GetComponent<Animation>().Play("ScrollWorldSelect");//ScrollWorldSelect
		
	}

	/// <summary>
	/// Hides the level panel and the cube, cloud and dust background objects, then plays the intro
	/// clip; World1Intro itself is not activated here.
	/// </summary>
	public void W1l1()
	{
		
		GetComponent<AudioSource> ().PlayOneShot (tap);
		World1Levels.SetActive (false);//World1Levels
		CubeParticle.SetActive (false);
		CloudParticle.SetActive (false);
		DustStorm.SetActive (false);
		World1Intro.GetComponent<Animation> ().Play ("World1Intro");
	}
	public void W2l1()
	{
		
		GetComponent<AudioSource> ().PlayOneShot (tap);
		World2Levels.SetActive (false);
		CubeParticle.SetActive (false);
		CloudParticle.SetActive (false);
		DustStorm.SetActive (false);
		World2Intro.GetComponent<Animation> ().Play ("World2Intro");
	}
	
	public void W3l1()
	{
		
		GetComponent<AudioSource> ().PlayOneShot (tap);
		World3Levels.SetActive (false);
		CubeParticle.SetActive (false);
		CloudParticle.SetActive (false);
		DustStorm.SetActive (false);
		World3Intro.GetComponent<Animation> ().Play ("World3Intro");
	}
	/// <summary>
	/// Clears the title, particles and both title buttons for the settings panel; CloudParticle is
	/// left as it is, and BackSettings does not restore it either.
	/// </summary>
	public void Settings()
	{
		GetComponent<AudioSource> ().PlayOneShot (tap);
		FlummoxTitle.SetActive (false);
		Maze.SetActive (false);
		CubeParticle.SetActive (false);
		DustStorm.SetActive (false);
		SettingsMenu.SetActive (true);
		SettingsButton.SetActive (false);
		SettingsMenu.GetComponent<Animation>().Play("SettingsMenu");
		SettingsBackButton.gameObject.SetActive (false);
		// The back button stays hidden for the first 0.8 seconds of the SettingsMenu clip, until
		// buttonDisable shows it again.
		StartCoroutine (buttonDisable ());
		CheckSOLBENIX = false;
		PlayButton.SetActive (false);

	}
	/// <summary>
	/// Runs as a coroutine on this MonoBehaviour, so deactivating this GameObject before 0.8
	/// seconds pass stops it and the back button stays hidden.
	/// </summary>
	IEnumerator buttonDisable()
	{
		yield return new WaitForSeconds (0.8f);
		SettingsBackButton.gameObject.SetActive (true);
	}
	/// <summary>
	/// Undoes Settings by restoring the elements it hid and setting CheckSOLBENIX back to true.
	/// </summary>
	public void BackSettings()
	{
		GetComponent<AudioSource> ().PlayOneShot (tap);
		SettingsMenu.GetComponent<Animation>().Play("BackSettings");
		SettingsMenu.SetActive (false);
		FlummoxTitle.SetActive (true);
		Maze.SetActive (true);
		CubeParticle.SetActive (true);
		DustStorm.SetActive (true);
		SettingsButton.SetActive (true);
		CheckSOLBENIX = true;
		PlayButton.SetActive (true);
	}
	/// <summary>
	/// AudioListener.volume is global, so 0 mutes every source, including the tap clip; SoundOn and
	/// SoundOff only swap which toggle graphic shows.
	/// </summary>
	public void OffSound()
	{
		SoundOff.gameObject.SetActive (true);
		SoundOn.gameObject.SetActive (false);
		AudioListener.volume = 0;
	}
	public void OnSound()
	{
		SoundOn.gameObject.SetActive (true);
		SoundOff.gameObject.SetActive (false);
		AudioListener.volume = 1;
	}
	/// <summary>
	/// Leaves CheckSOLBENIX alone, so it stays false from Settings until backFromCreditScreen sets
	/// it true.
	/// </summary>
	public void CreditScreen()
	{
		
		GetComponent<AudioSource> ().PlayOneShot (tap);
		SettingsMenu.SetActive (false);
		Credits.SetActive (true);
	}
	/// <summary>
	/// Returns straight to the title rather than to settings, restoring the same elements
	/// BackSettings restores.
	/// </summary>
	public void backFromCreditScreen()
	{
		
		GetComponent<AudioSource> ().PlayOneShot (tap);
		Credits.SetActive (false);
		FlummoxTitle.SetActive (true);
		Maze.SetActive (true);
		CubeParticle.SetActive (true);
		DustStorm.SetActive (true);
		SettingsButton.SetActive (true);
		CheckSOLBENIX = true;
		PlayButton.SetActive (true);

	}
	/// <summary>
	/// The URL handlers hand the link to the operating system and play no tap clip.
	/// </summary>
	public void MoreGames()
	{
		Application.OpenURL ("itms-apps://itunes.com/apps/samplegamesco/");
	}
	/// <summary>
	/// The settings back button stays hidden while the controls panel is open; BacktoSettings shows
	/// it again and reactivates SettingsMenu.
	/// </summary>
	public void Controls()
	{
		
		GetComponent<AudioSource> ().PlayOneShot (tap);
		SettingsBackButton.gameObject.SetActive (false);
		ControlsSensitivityPanel.SetActive (true);
		ControlsSensitivityPanel.GetComponent<Animation> ().Play ("ControlsMenu");
	}
	public void BacktoSettings()
	{
		GetComponent<AudioSource> ().PlayOneShot (tap);
		ControlsSensitivityPanel.SetActive (false);
		SettingsBackButton.gameObject.SetActive (true);
		SettingsMenu.gameObject.SetActive (true);
		
	}
	public void Facebook()
	{
		Application.OpenURL ("https://www.facebook.com/samplegamesco");
	}
	public void Twitter()
	{
		Application.OpenURL("https://twitter.com/samplegamesco");
	}
	public void Youtube()
	{
		Application.OpenURL("https://www.youtube.com/user/samplegamesco");
	}
	public void RateUs()
	{
		Application.OpenURL("itms-apps://itunes.apple.com/app/idYOUR_APP_ID");
    }
}
