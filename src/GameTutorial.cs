/*
 * Drives the opening tutorial as a chain of steps. Start picks the active player and its camera
 * from saved preferences, hides every hint, freezes both joysticks and shows the movement hint
 * after five seconds. Each TaptoContinue method hides the current hint and shows the next one with
 * its own continue button. The chain ends at BeginGame, which runs GO to restore joystick speeds
 * and then the coin camera sequence. That later camera switch uses the p2 and PlayerCamera values
 * set in Start, so Start must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GameTutorial : MonoBehaviour
{
    public GameObject TransparentBackground;
    public GameObject PlayerMovementData;
    public GameObject CameraMovementData;
    public GameObject DeathInfo;
    public GameObject PauseInfo;

    public GameObject DeathArrow;
    public GameObject PauseArrow;


    public GameObject TapToContinueCamera;
    public GameObject TapToContinueDeath;
    public GameObject TapToContinuePause;
    public GameObject TapToContinueGame;

    public GameObject EndpoinData;
    public GameObject EndPointArrow;

    public GameObject deathText;

    public GameObject Pause;
    public GameObject GOText;

    public Camera CoinCamera;
    public Camera PlayerCamera;
    public GameObject CoinData;
    public GameObject CoinArrow;
    public GameObject DeactivateDamp;

    /// <summary>
    /// Start overwrites this when either preference key exists; otherwise the value assigned on the
    /// component is used.
    /// </summary>
    public Player p2;
    public GameObject PlayerCube;
    public GameObject Avatar;
    void Start()
    {
        // The button is wired before it is hidden. The listener stays attached while the button is
        // inactive, so it fires once TaptoContinuePause shows it.
        AddListener();
        // PlayNormal is checked first, so if both keys exist the cube player wins.
        if(PlayerPrefs.HasKey("PlayNormal"))
        {
            p2 = PlayerCube.GetComponent<Player>();
            PlayerCamera = p2.CubeCamera.GetComponent<Camera>() ;
        }
        else if(PlayerPrefs.HasKey("PlaySOLBENIX"))
        {
            p2 = Avatar.GetComponent<Player>() ;
            PlayerCamera = p2.AvatarCamera.GetComponent<Camera>();
        }


        TransparentBackground.gameObject.SetActive(false);
        PlayerMovementData.gameObject.SetActive(false);
        CameraMovementData.gameObject.SetActive(false);
        DeathInfo.gameObject.SetActive(false);
        PauseInfo.gameObject.SetActive(false);
        DeathArrow.gameObject.SetActive(false);
        PauseArrow.gameObject.SetActive(false);
        TapToContinueCamera.gameObject.SetActive(false);
        TapToContinueDeath.gameObject.SetActive(false);
        TapToContinuePause.gameObject.SetActive(false);
        TapToContinueGame.gameObject.SetActive(false);
        deathText.gameObject.SetActive(false);
        Pause.gameObject.SetActive(false);
        EndpoinData.gameObject.SetActive(false);
        EndPointArrow.gameObject.SetActive(false);
        GOText.gameObject.SetActive(false);
        CoinCamera.GetComponent<Camera>().enabled = false;
        CoinData.gameObject.SetActive(false);
        CoinArrow.gameObject.SetActive(false);
        DeactivateDamp.gameObject.SetActive(false);
        StartCoroutine(PlayerTutorial());
        // Zero speeds lock movement and camera look until GO sets them back.
        p2.movementJoy.speed.x = 0;
        p2.movementJoy.speed.y = 0;
        p2.camerJoy.speed.x = 0;
        p2.camerJoy.speed.y = 0;
    }
    IEnumerator PlayerTutorial()
    {
        // This is scaled time, so the first hint appears after five game seconds.
        yield return new WaitForSeconds(5);
        TransparentBackground.gameObject.SetActive(true);
        PlayerMovementData.gameObject.SetActive(true);
        TapToContinueCamera.gameObject.SetActive(true);
       
    }
    /// <summary>
    /// Step two of the chain: the movement hint gives way to the camera hint.
    /// </summary>
    public void TaptoContinueCamera()
    {
        PlayerMovementData.gameObject.SetActive(false);
        TapToContinueCamera.gameObject.SetActive(false);
        CameraMovementData.gameObject.SetActive(true);
        TapToContinueDeath.gameObject.SetActive(true);
    }

    /// <summary>
    /// Step three shows the death info, arrow and text together with the pause continue button.
    /// </summary>
    public void TaptoContinueDeath()
    {
        CameraMovementData.gameObject.SetActive(false);
        TapToContinueDeath.gameObject.SetActive(false);
        DeathInfo.gameObject.SetActive(true);
        DeathArrow.gameObject.SetActive(true);
        deathText.gameObject.SetActive(true);
        TapToContinuePause.gameObject.SetActive(true);
    }
    /// <summary>
    /// Step four. The TapToContinueGame object shown here is the button whose click runs BeginGame.
    /// </summary>
    public void TaptoContinuePause()
    {
        DeathInfo.gameObject.SetActive(false);
        DeathArrow.gameObject.SetActive(false);
        deathText.gameObject.SetActive(false);
        TapToContinuePause.gameObject.SetActive(false);
        PauseArrow.gameObject.SetActive(true);
        PauseInfo.gameObject.SetActive(true);
        Pause.gameObject.SetActive(true);
        TapToContinueGame.gameObject.SetActive(true);
    }

    void AddListener()
    {
        TapToContinueGame.GetComponent<Button>().onClick.AddListener(() => BeginGame());
    }

    public void BeginGame()
    {
        PauseArrow.gameObject.SetActive(false);
        PauseInfo.gameObject.SetActive(false);
        TapToContinueGame.gameObject.SetActive(false);
        TransparentBackground.gameObject.SetActive(false);
        Pause.gameObject.SetActive(false);
        StartCoroutine(GO());
    }
    IEnumerator GO()
    {
        GOText.gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        GOText.gameObject.SetActive(false);
        // Movement speed 3 on both axes and camera speed 80 horizontal, 40 vertical replace the
        // zeros set in Start.
        p2.movementJoy.speed.x = 3;
        p2.movementJoy.speed.y = 3;
        p2.camerJoy.speed.x = 80;
        p2.camerJoy.speed.y = 40;
        StartCoroutine(CoinTutorial());

    }
    IEnumerator CoinTutorial()
    {

            CoinCamera.GetComponent<Camera>().enabled = true;
            PlayerCamera.GetComponent<Camera>().enabled = false;
            CoinCamera.GetComponent<Animation>().Play();
            CoinData.gameObject.SetActive(true);
            CoinArrow.gameObject.SetActive(true);
            // At 0.4, the one-second wait lasts 2.5 real seconds before normal speed returns.
            Time.timeScale = 0.4f;
            yield return new WaitForSeconds(1);
            Time.timeScale = 1f;
            MainCameraSwitch();
            // The collider type follows the chosen player: a BoxCollider for the cube, a
            // CapsuleCollider for the avatar. With neither key, nothing changes.
            if(PlayerPrefs.HasKey("PlayNormal"))
        {
             GetComponent<BoxCollider>().isTrigger = false;
        }
        else if(PlayerPrefs.HasKey("PlaySOLBENIX"))
        {
            GetComponent<CapsuleCollider>().isTrigger = false;
        }
        
            DeactivateDamp.gameObject.SetActive(true);
        
        
    }

    /// <summary>
    /// Relies on the PlayerCamera chosen in Start to hand the view back.
    /// </summary>
    void MainCameraSwitch()
    {
        CoinCamera.GetComponent<Camera>().enabled = false;
        PlayerCamera.GetComponent<Camera>().enabled = true;
        CoinData.gameObject.SetActive(false);
        CoinArrow.gameObject.SetActive(false);
    }
}
