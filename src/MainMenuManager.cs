/*
 * Runs the main menu: on Awake it seeds default PlayerPrefs on the first launch, then restores the
 * selected character, sensitivity slider, money and audio toggles from them. Next, previous and
 * Update keep exactly one MenuChar visible and the arrow buttons matched to the index.
 * CharacterBackButton and the settings close button write the Character, Sensitivity, music and
 * sfx keys that GameManager reads when the game scene loads. Play hides the menu, shows the
 * loading view with the chosen character and loads scene 1 asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement ;

public class MainMenuManager: MonoBehaviour
{
    public static MainMenuManager MMInstance ;

    public Text MoneyText ;
    public int Money ;

    public GameObject SettingMenu ;
    public GameObject MainMenu , LoadingMenu, CharacterMenu ;

    public Toggle Music , SFX ;

    public Slider Sensitivity ;

    public float SensitivityValue ;

    public AudioSource MusicAS , SFXAS ;

    public AudioSource MenuOpenAS, MenuCloseAS ;

    public GameObject Characters ;
    public GameObject[] MenuChar ;

    public GameObject   Build , Castle ;
    public GameObject loadingChar ;

    public bool NextButton , PreviousButton ;
    public Button Previous , next ;

    public NativePopUpsTab NativePopUpsRating ;
    public IOSRateUsPopUp IosPopUpRating ;

    
    void Awake()
    {

        MMInstance = this ;
        
        // Keeps the screen from dimming while the menu is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Time.timeScale = 1 ;

        StartUpSetting() ; 
    }

    void Start()
    {
        // Counts launches toward the rating prompt: 1, 2, then 3 shows it after one second and
        // resets to 1, so after that it appears every second launch.
        PlayerPrefs.SetInt("RateUs" , PlayerPrefs.GetInt("RateUs") + 1 ) ;
        if( PlayerPrefs.GetInt("RateUs") == 3 )
        {
            Invoke("RateUs" , 1) ;
            PlayerPrefs.SetInt("RateUs" , 1) ;
        }
    }
    public void RateUs()
    {
        NativePopUpsRating.RateDialogPopUp() ;
    }
    void Update()
    {
        // At index 0 only next is shown, at the last index only previous, and both are shown in
        // between.
        if( currentChar == 0)
        {
            Previous.gameObject.SetActive(false) ;
            next.gameObject.SetActive(true) ;
        }
        else if( currentChar == (MenuChar.Length - 1) )
        {
            Previous.gameObject.SetActive(true) ;
            next.gameObject.SetActive(false) ;
        }
        else
        {
            Previous.gameObject.SetActive(true) ;
            next.gameObject.SetActive(true) ;
        }


        if (Time.frameCount % 60 == 0) {
					System.GC.Collect();
				}
    }

    public void StartUpSetting()
    {
        // Runs once, while FirstLaunch is still 0; it writes seven comma-separated zeros into each
        // of three keys and turns music and sfx on.
        if( PlayerPrefs.GetInt("FirstLaunch") == 0)
        {
            PlayerPrefs.SetString("PlayDate" , System.DateTime.Now.ToString());

            PlayerPrefs.SetString("ClaimManage" , "" + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 ) ;
            
            PlayerPrefs.SetString("ClaimMoneyManage" , "" + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 ) ;
            
            PlayerPrefs.SetString("DailyBonusClaim" , "" + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 + "," + 0 ) ;

            PlayerPrefs.SetInt("Reward" , 1) ;

            PlayerPrefs.SetInt("FirstBonus" , 1) ;

            Money = 0 ;
            PlayerPrefs.SetInt("Money" , Money) ;

            PlayerPrefs.SetInt("music" , 1) ;
            PlayerPrefs.SetInt("sfx" , 1) ; 


            MenuOpenAS.volume = 1f ;
            MenuCloseAS.volume = 1f ;
            
            PlayerPrefs.SetInt("FirstLaunch" , 1) ;
        }
        currentChar = PlayerPrefs.GetInt("Character") ;
        
        for(int i = 0 ; i < MenuChar.Length ; i++)
        {
            if( currentChar == i)
            {
                MenuChar[currentChar].SetActive(true) ;
            }
            else
            {
                MenuChar[i].SetActive(false) ;
            }
        }
        // On the first run the key is missing, so the slider's own value becomes the saved
        // default.
        SensitivityValue = PlayerPrefs.GetFloat("Sensitivity" , Sensitivity.value) ;
        Sensitivity.value = SensitivityValue;
        PlayerPrefs.SetFloat("Sensitivity" , SensitivityValue) ;

        // The menu's number shows the saved balance, which Claim adds to.
        Money = PlayerPrefs.GetInt("Money") ;
        MoneyText.text = "" + Money ;

        if (PlayerPrefs.GetInt("music") == 0)
        {
            Music.isOn = false;
            MusicAS.mute = true;
        }
        else
        {
            Music.isOn = true;
            MusicAS.mute = false;
        }
        // A saved 0 mutes; any other value, including a missing key, leaves sound on.
        if (PlayerPrefs.GetInt("sfx") == 0)
        {
            SFX.isOn = false;
            SFXAS.mute = true;
        }
        else
        {
            SFX.isOn = true;
            SFXAS.mute = false;
        }
    }

    public void Play()
    {
        MainMenu.SetActive(false) ;
        CharacterMenu.SetActive(false) ;
        Castle.SetActive(false) ;
        Build.SetActive(true) ;
        LoadingMenu.SetActive(true);
        Characters.SetActive(false);
        // The loading view shows the child of loadingChar at the same index as the selected menu
        // character.
        loadingChar.transform.GetChild(currentChar).gameObject.SetActive(true) ;
        LoadingMenu.SetActive(true) ;
        SceneManager.LoadSceneAsync(1) ;
    }

    public void CharacterBackButton()
    {
        MainMenu.SetActive(true);
        CharacterMenu.SetActive(false);
        MenuChar[currentChar].SetActive(true);
        // Saves the browsed index under Character, which GameManager.StartupSetting reads to pick
        // the playable character.
        PlayerPrefs.SetInt("Character" , currentChar);
    }

    public void Next()
    {
        // The flag is set just before the test, so only the upper bound decides whether the index
        // moves.
        NextButton = true;

        if (NextButton && currentChar < MenuChar.Length - 1)
        {
            currentChar++;


            for(int i = 0 ; i < MenuChar.Length ; i++)
            {
                if( i == currentChar)
                {
                    MenuChar[currentChar].SetActive(true) ;
                }
                else
                {
                    MenuChar[i].SetActive(false) ;
                }
            }
        }
    }

    public void previous()
    {
        PreviousButton = true;
        // Stops at 0, so the index never goes negative.
        if (PreviousButton && currentChar > 0)
        {
            
            currentChar--;

            for(int i = 0 ; i < MenuChar.Length ; i++)
            {
                if( i == currentChar)
                {
                    MenuChar[currentChar].SetActive(true) ;
                }
                else
                {
                    MenuChar[i].SetActive(false) ;
                }
            }
        }
    }
    public void Character()
    {
        MainMenu.SetActive(false) ;
        CharacterMenu.SetActive(true);
        Characters.SetActive(true);
        // Reopening the menu shows the character matching currentChar and hides the rest.
        for(int i = 0 ; i < MenuChar.Length ; i++)
        {
            if( currentChar == i)
            {
                MenuChar[currentChar].SetActive(true) ;
            }
            else
            {
                MenuChar[i].SetActive(false) ;
            }
        }
    }

    /// <summary>
    /// Index into MenuChar and into loadingChar's children; next and previous change it in memory
    /// only, and it is saved when CharacterBackButton runs.
    /// </summary>
    public int currentChar;

    public void Setting()
    {
        MainMenu.SetActive(false) ;
        SettingMenu.SetActive(true) ;
        SettingMenu.GetComponent<Animator>().SetBool("Close" , false ) ;
        MenuOpenAS.Play();
    }
    
    public void SettingMenuButton(int i)
    {
        switch (i)
        {
            // Case 1 closes the menu and saves the slider and both toggles.
            case 1:
                MainMenu.SetActive(true) ;

                // Sensitivity is saved only here, as the menu closes.
                SensitivityValue =  Sensitivity.value ;
                PlayerPrefs.SetFloat("Sensitivity" , SensitivityValue) ;

                if (Music.isOn)
                {
                    PlayerPrefs.SetInt("music", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("music", 0);
                }
                if (SFX.isOn)
                {
                    PlayerPrefs.SetInt("sfx", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("sfx", 0);
                }
                
                
                SettingMenu.GetComponent<Animator>().SetBool("Close" , true ) ;
                MenuCloseAS.Play();
                break;
            // Cases 2 and 3 apply a toggle at once without saving it; any other value does
            // nothing.
            case 2:
                if (Music.isOn)
                {
                    MusicAS.mute = false;
                }
                else
                {
                    MusicAS.mute = true;
                }
                break;
            case 3:
                if (SFX.isOn)
                {
                    SFXAS.mute = false;
                }
                else
                {
                    SFXAS.mute = true;
                }
                break;
        }
    }
}
