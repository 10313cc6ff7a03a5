/*
 * Runs a play session: on load it restores audio, sensitivity and high score from PlayerPrefs,
 * shows the saved character, and spawns a random start level whose child 1 the touch pad turns.
 * Timer counts scaled play time and is read by GenerateBuild to choose easy, medium or hard
 * pieces. Pause, Resume, Home, Restart and the game-over buttons drive the menus and
 * Time.timeScale. Yes shows a video ad; its callback either resumes play through YesWait or falls
 * back to No, which returns to scene 0. RandomCounter and GameOverCounter are static and saved to
 * PlayerPrefs on each reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class GameManager: MonoBehaviour
{
    public GameObject Cam, ControllerTouchPad, LoadingMenu, pausemenu, pausebtn, GameOver , GameOverawatchVideoMenu, CountDown , Note ;

    public GameObject LevelsParent ;

    public GameObject[] LevelPrefabEasy, LevelPrefabMedium, LevelPrefabHard, StartLevel ;

    public Transform LevelSpawn ;

    [Header("Character")]
    public GameObject Character, SelectChar ;

    public GameObject[] Cameras ;

    public int CharacterNo ;

    public Color[] SkyColor ;

    public GameObject DirectLight ;

    [Header("Score")]
    public int Counter ;
    public float Timer ;
    public float Sensitivity ;
    public int PScore ;
    public int HighScore ;
    public Text PsoreText , CurrentScore , HighScoreT ;

    [Header("GamePlayCanvas")]
    public GameObject GamePlayCanvas ;

    [Header("AudioSource")]
    public AudioSource UISound ;

    public AudioSource BGSound ;
    public AudioSource MenuOpen , MenuClose ;

    public static int GameOverCounter ;
    public static int RandomCounter ;

    [SerializeField]
    private string gameID = "YOUR_UNITY_ADS_GAME_ID";
    private static GameManager _instance;
    /// <summary>
    /// When no instance is registered, creates an object carrying this component; Unity runs its
    /// Awake during AddComponent, and Awake assigns _instance before the getter returns it.
    /// </summary>
    public static GameManager Instance { 
        get { 
            if( _instance == null )
            {
                GameObject managerObject = new GameObject("GameManager") ;
                managerObject.AddComponent<GameManager>();
            }
            return _instance ; 
        } 
    }

    void Awake()
    {
        Advertisement.Initialize (gameID, true);
        _instance = this ;
        Time.timeScale = 1 ;
        // Only a stored value of exactly 1 unmutes; a missing key reads as 0, so sound stays muted
        // until the menu has saved it.
        if( PlayerPrefs.GetInt("music") == 1 )
        {
            BGSound.mute = false ;
        }
        else
        {
            BGSound.mute = true ;
        }
        if( PlayerPrefs.GetInt("sfx") == 1 )
        {
            UISound.mute = false ;
            MenuOpen.mute = false ;
            MenuClose.mute = false ;
        }
        else
        {
            UISound.mute = true ;
            MenuOpen.mute = true ;
            MenuClose.mute = true ;
        }
        // A missing key gives 0, which is then written into the touch pad's horizontal speed.
        Sensitivity = PlayerPrefs.GetFloat("Sensitivity") ;
        HighScore = PlayerPrefs.GetInt("HighScore") ;
        UpdateScore() ;
        ControllerTouchPad.GetComponent<ETCTouchPad>().axisX.speed = Sensitivity ;
    }
    void Start()
    {
        StartupSetting();
        InvokeRepeating("ChangeSkyColor" , 0 , 20) ;
    }
    public void StartupSetting()
    {
        CharacterNo = PlayerPrefs.GetInt("Character") ;
        // Shows only the child whose index equals the saved character and points the camera at
        // that character's matching entry in Cameras.
        for(int i = 0 ; i < Character.transform.childCount ; i++)
        {
            if( i == CharacterNo )
            {
                SelectChar = Character.transform.GetChild(CharacterNo).gameObject ;
                SelectChar.SetActive(true);
                Cam.GetComponent<CameraController>()._player = Cameras[CharacterNo].transform ;
            }
            else
            {
                Character.transform.GetChild(i).gameObject.SetActive(false);
            }  
        }
        // Range with int bounds excludes the maximum, so n runs from 0 to StartLevel.Length - 1.
        int n = UnityEngine.Random.Range( 0 , StartLevel.Length ) ;
        LevelsParent = Instantiate( StartLevel[n] ,  LevelSpawn.transform.position , LevelSpawn.transform.rotation) ;
        // The touch pad rotates child 1 of the spawned level; GenerateBuild later moves each new
        // piece's parts under that same child.
        ControllerTouchPad.GetComponent<ETCTouchPad>().axisX.directTransform = LevelsParent.transform.GetChild(1) ;

        // On the first run RandomCounter is drawn as 1 or 2 and stored; later runs only reload the
        // stored value.
        if( PlayerPrefs.GetInt("First") == 0 )
        {
            RandomCounter = UnityEngine.Random.Range( 1 , 3 ) ;
            PlayerPrefs.SetInt("RandomCounter" ,  RandomCounter);
            PlayerPrefs.SetInt("First" , 1) ;
        }
        RandomCounter = PlayerPrefs.GetInt("RandomCounter") ; 
        GameOverCounter = PlayerPrefs.GetInt("GameOverCount") ;
    }
    void Update()
    {
        // Uses scaled time, so the clock stops while timeScale is 0 during pause; GenerateBuild
        // reads it, with easy pieces up to 30 s, medium up to 90 s and hard after that.
        Timer += Time.deltaTime ;
        // Forces a full garbage collection once every 60 frames.
        if (Time.frameCount % 60 == 0) {
					System.GC.Collect();
				}
    }

    public void UpdateScore()
    {
        PsoreText.text = PScore.ToString() ;
    }

    public void HighScoreB()
    {
        // Stores the larger of the two, e.g. PScore 12 and HighScore 20 keeps 20; both branches
        // write the key.
        if( PScore > HighScore )
        {
            HighScore = PScore ;
            PlayerPrefs.SetInt("HighScore" , HighScore) ;
        }
        else
        {
            PlayerPrefs.SetInt("HighScore" , HighScore) ;
        }
    }
    public void Pause()
    {
        pausebtn.SetActive(false) ;
        pausemenu.SetActive(true) ;
        pausemenu.GetComponent<Animator>().SetBool("Close" , false) ;
        MenuOpen.Play();
        // Timescale 0 freezes scaled time and physics until Resume, Home, Restart or an ad result
        // sets it back to 1.
        TimeSpeed(0) ;
    }
    public void Resume()
    {
        pausebtn.SetActive(true) ;
        GameOver.GetComponent<Animator>().Play("GameOverClose");
        pausemenu.GetComponent<Animator>().SetBool("Close" , true) ;
        MenuClose.Play();
        TimeSpeed(1) ;
    }

    public void Home()
    {
        PScore = 0 ;
        pausemenu.GetComponent<Animator>().SetBool("Close" , true) ;
        GameOver.GetComponent<Animator>().Play("GameOverClose");
        MenuClose.Play();
        
        // Range(2, 4) yields 2 or 3.
        RandomCounter = UnityEngine.Random.Range( 2 , 4 ) ;
        PlayerPrefs.SetInt("RandomCounter" , RandomCounter) ;
        GameOverCounter = 0 ;
        PlayerPrefs.SetInt("GameOverCount" , GameOverCounter) ;
        
        LoadingMenu.SetActive(true) ;
        SceneManager.LoadSceneAsync(0) ;
        // Stops any pending NoWait or YesWait so they do not act after the scene change starts.
        StopAllCoroutines();
        TimeSpeed(1) ;
    }

    public void Restart()
    {
        PScore = 0 ;
        pausemenu.GetComponent<Animator>().SetBool("Close" , true) ;
        GameOver.GetComponent<Animator>().SetBool("Close" , true) ;
        MenuClose.Play();
        LoadingMenu.SetActive(true) ;
        // Reloads the current scene, so every field here is rebuilt by Awake and Start.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name) ;
        TimeSpeed(1) ;
    }
    public void TimeSpeed(float scale)
    {
        Time.timeScale = scale ;
    }
    public void Yes()
    {
        // Video AD, Game continuous
        GameOverawatchVideoMenu.GetComponent<Animator>().Play("GameOverClose") ;
        MenuClose.Play();
        Note.SetActive(true) ;

        // Counters are reset before the ad is shown, whatever the ad result turns out to be.
        RandomCounter = UnityEngine.Random.Range( 2 , 4 ) ;
        PlayerPrefs.SetInt("RandomCounter" , RandomCounter) ;
        GameOverCounter = 0 ;
        PlayerPrefs.SetInt("GameOverCount" , GameOverCounter) ;
        ShowAd();
    }
    public void No()
    {
        PScore = 0 ;
        pausemenu.SetActive(false) ;
        GameOver.SetActive(false) ;
        GameOverawatchVideoMenu.GetComponent<Animator>().Play("GameOverClose") ;
        MenuClose.Play();
        SelectChar.SetActive(false) ;

        LoadingMenu.SetActive(true) ;
        RandomCounter = UnityEngine.Random.Range( 2 , 4 ) ;
        PlayerPrefs.SetInt("RandomCounter" , RandomCounter) ;
        GameOverCounter = 0 ;
        PlayerPrefs.SetInt("GameOverCount" , GameOverCounter) ;
        SceneManager.LoadSceneAsync(0) ;
        StopAllCoroutines();
        // Started after StopAllCoroutines so that call does not cancel it.
        StartCoroutine( NoWait() ) ;
        TimeSpeed(1) ;
    }

    IEnumerator NoWait()
    {
        // Realtime wait, because timeScale may still be 0 here; the delay lets the GameOverClose
        // animation play before the menu is hidden.
        yield return new WaitForSecondsRealtime(0.4f) ;
        GameOverawatchVideoMenu.SetActive(false) ;
    }

    IEnumerator YesWait()
    {
        CountDown.SetActive(true) ;
        // Realtime waits keep the countdown running while timeScale is 0.
        yield return new WaitForSecondsRealtime(1.7f) ;
        CountDown.SetActive(false) ;
        ControllerTouchPad.SetActive(true) ;
        // Alpha 0 leaves the touch pad active for input but invisible.
        Color c = Instance.ControllerTouchPad.GetComponent<Image>().color ;
        c.a = 0f ;
        ControllerTouchPad.GetComponent<Image>().color = c; 
        pausebtn.SetActive(true) ;
        SelectChar.transform.GetChild(0).gameObject.SetActive(true) ;
        // The collider stays off for one real second after play resumes, so the character is not
        // hit the moment it reappears.
        SelectChar.GetComponent<CapsuleCollider>().enabled = false ;
        TimeSpeed(1) ;
        yield return new WaitForSecondsRealtime(1f) ;
        SelectChar.GetComponent<CapsuleCollider>().enabled = true ;
    }

    public void ChangeSkyColor()
    {
        // Called every 20 s from Start, beginning at once; skybox tint and fog take the same
        // random entry.
        int i = UnityEngine.Random.Range( 0 , SkyColor.Length ) ;
        RenderSettings.skybox.SetColor("_Tint" , SkyColor[ i ]) ;
        RenderSettings.fogColor = SkyColor[i] ;
    }
 
    public void ShowAd (string zone = "") {
        // An empty zone becomes null, which Unity Ads treats as the default placement.
        if (zone == string.Empty) {
            zone = null;
        }
    
        ShowOptions options = new ShowOptions();
        options.resultCallback = AdCallbackHandler;
    
        // If no ad is ready, the failure path runs at once, which leads to No.
        if (Advertisement.IsReady(zone)) {
            Advertisement.Show(zone, options);
        } else {
            AdCallbackHandler(ShowResult.Failed);
        }
    }
 
    private void AdCallbackHandler(ShowResult result)
    {
        // Finished continues the run through YesWait; Skipped and Failed both end it through No.
        switch (result) {
                case ShowResult.Finished:
                    StartCoroutine( YesWait() ) ;
                    break;
                case ShowResult.Skipped:
                    Debug.Log ("Ad skipped. Son, I am dissapointed in you");
                    No() ;
                    break;
                case ShowResult.Failed:
                    Debug.Log ("I swear this has never happened to me before");
                    No() ;
                    break;
            }
    }
 
    IEnumerator WaitForAd()
    {
        // Saves the current timescale, holds it at 0 while an ad is showing, then restores it.
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;
 
        yield return null;
 
        while (Advertisement.isShowing) {
            yield return null;
        }
 
        Time.timeScale = currentTimeScale;
    }
}
