/*
 * Drives the main menu. It switches between the main, level-select and loading screens, pages
 * through level buttons, and unlocks and star-rates buttons from saved preferences. When a level
 * is chosen, its zero-based index is saved for the gameplay scene, which is then loaded
 * asynchronously. Each button plays a click sound. On mobile, banner and interstitial ads are
 * shown unless RemoveAds is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class MainMenu : MonoBehaviour {
    private AsyncOperation sceneTo;

    public Transform levelPages;

    public GameObject[] levelBtns;

    public GameObject[] mainMenuScreens;

    public AudioClip[] _audioClip;

    AudioSource[] _audioSource;

    /// <summary>
    /// Index of the visible child of levelPages; CheckArrows treats 0 and 3 as the first and last
    /// page.
    /// </summary>
    public int pageNum = -1;

    private int starsNum;

    public int unlockedlevels;

    public Text rewardTxt;

    void Awake()
    {
        sceneTo = null;
    }
    
    // Use this for initialization
	void Start () {
        // Screen setup comes before forcing the first level page visible.
        ShowMainMenuScreen();
        ShowReward();
        pageNum = 0;
        levelPages.GetChild(pageNum).gameObject.SetActive(true);

    }
	
	void ShowReward()
    {
        rewardTxt.text = "POINTS: " + PlayerPrefs.GetInt("Reward").ToString();
    }

    public Button prevPageBtn;
    public Button nextPageBtn;

    public GameObject roboTransformations;

    /// <summary>
    /// Opens level selection, enabling every button from 0 up to the saved UnlockedLevels inclusive
    /// and lighting its stars.
    /// </summary>
    public void EnableLevelSelectionScreen()
    {
        PlayClip(0);
        roboTransformations.GetComponent<MainMenuTransformation>().DisableTransformation();
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(
            GameAnalyticsSDK.GAProgressionStatus.Start, "LevelSelection");

        // Ads run only on Android or iPhone and only while the RemoveAds preference is 0.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (PlayerPrefs.GetInt("RemoveAds") == 0)
            {
                ConsoliAds.Instance.HideBanner();
                ConsoliAds.Instance.ShowInterstitial(0);
            }
        }



        DeactiveAllScreens();
        mainMenuScreens[1].SetActive(true);
        unlockedlevels = PlayerPrefs.GetInt("UnlockedLevels");
        // With UnlockedLevels at 2, buttons 0, 1 and 2 become interactable.
        for (int i = 0; i <= unlockedlevels; i++)
        {
            levelBtns[i].GetComponent<Button>().interactable = true;
            // Lower saved values earn more stars: above 0 up to 0.5 gives three, up to 0.75 gives
            // two, and up to 0.9 gives one. A value of 0.6 therefore shows two stars, while 0, an
            // unsaved level, or anything above 0.9 shows none.
            if(PlayerPrefs.GetFloat("LevelStarReward" + i) > 0 && PlayerPrefs.GetFloat("LevelStarReward" + i) <= 0.5f)
            {
                starsNum = 3;
            } else if(PlayerPrefs.GetFloat("LevelStarReward" + i) > 0.5f && PlayerPrefs.GetFloat("LevelStarReward" + i) <= 0.75f)
            {
                starsNum = 2;
            } else if (PlayerPrefs.GetFloat("LevelStarReward" + i) > 0.75f && PlayerPrefs.GetFloat("LevelStarReward" + i) <= 0.9f)
            {
                starsNum = 1;
            }
            else
            {
                starsNum = 0;
            }

            // Stars are the first starsNum children of the button.
            for (int j = 0; j < starsNum; j++)
            {
                levelBtns[i].transform.GetChild(j).gameObject.SetActive(true);
            }
        }
    }



    /// <summary>
    /// Hides all pages, shows the next one and refreshes the arrow buttons. PrevPage does the same
    /// in the other direction.
    /// </summary>
    public void NextPage()
    {
        PlayClip(0);
        DisablePages();
        pageNum++;
        levelPages.GetChild(pageNum).gameObject.SetActive(true);
        CheckArrows();
    }

    public void PrevPage()
    {
        PlayClip(0);
        DisablePages();
        pageNum--;
        levelPages.GetChild(pageNum).gameObject.SetActive(true);
        CheckArrows();
    }

    void DisablePages()
    {
        for (int i = 0; i < levelPages.childCount; i++)
        {
            levelPages.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Page 0 blocks going back and page 3 blocks going forward; any other page allows both.
    /// </summary>
    public void CheckArrows()
    {
        if (pageNum == 0)
        {
            prevPageBtn.interactable = false;
            nextPageBtn.interactable = true;
        }
        else if (pageNum == 3)
        {
            prevPageBtn.interactable = true;
            nextPageBtn.interactable = false;
        }
        else
        {
            prevPageBtn.interactable = true;
            nextPageBtn.interactable = true;
        }
    }



    public void OpenSelectedLevel(int levelNo)
    {
        PlayClip(0);
        // Stored zero-based, since GameManager uses it directly as a child index.
        PlayerPrefs.SetInt("OpenSelectedLevel", levelNo - 1);
        DeactiveAllScreens();
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (PlayerPrefs.GetInt("RemoveAds") == 0)
            {
                ConsoliAds.Instance.ShowInterstitial(1);
            }
        }
        StartCoroutine(Loading("GamePlay"));
    }


    public void GoBackToMainMenu()
    {
        PlayClip(1);
        ShowMainMenuScreen();
    }

    void ShowMainMenuScreen()
    {
        DeactiveAllScreens();
        mainMenuScreens[0].SetActive(true);
        roboTransformations.SetActive(true);
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(
            GameAnalyticsSDK.GAProgressionStatus.Start, "MainMenu");

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (PlayerPrefs.GetInt("RemoveAds") == 0)
            {
                ConsoliAds.Instance.ShowBanner(0);
            }
        }

    }

    public void DeactiveAllScreens()
    {
        for (int i = 0; i < mainMenuScreens.Length; i++)
        {
            mainMenuScreens[i].SetActive(false);
        }
    }



    /// <summary>
    /// Clip 0 is used for forward actions and clip 1 for going back.
    /// </summary>
    public void PlayClip(int Clipno)
    {
        AudioClip playSong = _audioClip[Clipno];
        GetComponent<AudioSource>().PlayOneShot(playSong);
    }

    /// <summary>
    /// Shows the loading screen, then waits for the async scene load.
    /// </summary>
    IEnumerator Loading(string sceneName)
    {
        mainMenuScreens[2].SetActive(true);
        sceneTo = SceneManager.LoadSceneAsync(sceneName);
        yield return sceneTo;
    }

    public void MoreGames()
    {
        PlayClip(0);
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Games+Studio");
    }

    public void RateUs()
    {
        PlayClip(0);
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
    }

    /// <summary>
    /// Starts purchase of product 0 through the purchase controller.
    /// </summary>
    public void RemoveAds()
    {
        PlayClip(0);
        PurchaseController.Instance.BuyProduct(0);
    }

    public void RestorePurchase()
    {
        PlayClip(0);
        PurchaseController.Instance.RestoreProduct();
    }
}
