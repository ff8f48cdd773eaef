/*
 * Drives MainMenu through its screens, saved points, level buttons, star display, page arrows,
 * level loading, store links, and ads and purchases, which depend on the platform. The helpers
 * read a level button's stars as its active children, the interactable state of the first buttons,
 * and which page is active. Android or iPhone is passed where the ad log lines are checked; the
 * default Linux platform logs no ads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : SceneTest
{
    static MainMenu M => Scenes.menu;

    /// <summary>
    /// Stars are counted as the active child objects of the level button.
    /// </summary>
    static int Stars(int button) => M.levelBtns[button].transform.Cast<Transform>().Count(s => s.gameObject.activeSelf);

    static bool[] Open(int count) => M.levelBtns.Take(count).Select(b => b.GetComponent<Button>().interactable).ToArray();

    static bool[] Pages() => M.levelPages.Cast<Transform>().Select(p => p.gameObject.activeSelf).ToArray();

    [Fact]
    public void MenuOpensOnTheMainScreenWithPointsAndABanner()
    {
        PlayerPrefs.SetInt("Reward", 42);
        Menu(RuntimePlatform.Android);
        Assert.True(M.mainMenuScreens[0].activeSelf && M.roboTransformations.activeSelf);
        Assert.False(M.mainMenuScreens[1].activeSelf);
        Assert.Equal("POINTS: 42", M.rewardTxt.text);
        Assert.Equal(new[] { true, false, false, false }, Pages());
        Assert.True(Logged("analytics: Start MainMenu") && Logged("ads: banner 0"));
    }

    [Fact]
    public void LevelSelectionOpensTheFirstLevelAndHidesTheMenuRobot()
    {
        Menu(RuntimePlatform.Android);
        M.EnableLevelSelectionScreen();
        Assert.True(M.mainMenuScreens[1].activeSelf);
        Assert.False(M.mainMenuScreens[0].activeSelf || M.roboTransformations.activeSelf);
        Assert.Equal(new[] { true, false }, Open(2));
        Assert.True(Logged("analytics: Start LevelSelection") && Logged("ads: banner hidden") && Logged("ads: interstitial 0"));
    }

    [Fact]
    public void StarsGrowAsLessTimeIsUsedAndTheLevelPastTheUnlockedCountOpens()
    {
        PlayerPrefs.SetInt("UnlockedLevels", 5);
        // Lower stored shares give more stars: 0.5 gives 3, 0.75 gives 2, 0.9 gives 1, and 0.95 or
        // no key gives 0.
        float[] shares = { 0.5f, 0.75f, 0.9f, 0.95f };
        for (int i = 0; i < shares.Length; i++)
            PlayerPrefs.SetFloat("LevelStarReward" + i, shares[i]);
        Menu();
        M.EnableLevelSelectionScreen();
        Assert.Equal(new[] { 3, 2, 1, 0, 0 }, Enumerable.Range(0, 5).Select(Stars));
        // With 5 unlocked, buttons 0 to 5 are interactable, one past the count, and the seventh is
        // not.
        Assert.Equal(new[] { true, true, true, true, true, true, false }, Open(7));
    }

    [Fact]
    public void NextAndPreviousPageShowOnePageAtATime()
    {
        Menu();
        M.NextPage();
        Assert.Equal(new[] { false, true, false, false }, Pages());
        Assert.True(M.prevPageBtn.interactable && M.nextPageBtn.interactable);
        M.PrevPage();
        Assert.Equal(new[] { true, false, false, false }, Pages());
    }

    [Fact]
    public void ArrowsTurnOffAtTheFirstAndLastPage()
    {
        Menu();
        // Going back to page 0 turns off the back arrow. Three steps forward reach the last of the
        // four pages and turn off the forward arrow.
        M.NextPage();
        M.PrevPage();
        Assert.False(M.prevPageBtn.interactable);
        Assert.True(M.nextPageBtn.interactable);
        for (int i = 0; i < 3; i++)
            M.NextPage();
        Assert.True(M.prevPageBtn.interactable);
        Assert.False(M.nextPageBtn.interactable);
    }

    [Fact]
    public void OpeningALevelShowsLoadingAndLoadsGamePlayAtThatIndex()
    {
        Menu(RuntimePlatform.Android);
        // Level 2 is stored as index 1. The loading screen and an interstitial come first, and
        // GamePlay shows "Level 2" 0.1 s later.
        M.OpenSelectedLevel(2);
        Assert.Equal(1, PlayerPrefs.GetInt("OpenSelectedLevel"));
        Assert.True(M.mainMenuScreens[2].activeSelf && Logged("ads: interstitial 1"));
        Engine.Run(0.1f);
        Assert.Equal("GamePlay", Engine.activeScene);
        Assert.Equal("Level 2", Scenes.manager.levelnoText.text);
    }

    [Fact]
    public void BackToTheMainMenuPlaysTheBackClip()
    {
        Menu();
        M.EnableLevelSelectionScreen();
        M.GoBackToMainMenu();
        Assert.True(M.mainMenuScreens[0].activeSelf && M.roboTransformations.activeSelf);
        Assert.False(M.mainMenuScreens[1].activeSelf);
        // Exactly two sounds are logged, the click first and the back clip second.
        Assert.Equal(new[] { "sound: click from MainMenu", "sound: back from MainMenu" }, Engine.log.Where(l => l.StartsWith("sound")));
    }

    [Fact]
    public void MoreGamesAndRateUsOpenTheStore()
    {
        Menu();
        // MoreGames opens the developer page and RateUs the app page, each logged as an
        // open-address line.
        M.MoreGames();
        M.RateUs();
        Assert.True(Logged("open address: https://play.google.com/store/apps/developer?id=Example+Games+Studio"));
        Assert.True(Logged("open address: https://play.google.com/store/apps/details?id=com.example.game"));
    }

    [Fact]
    public void RemoveAdsAndRestoreAreUnpaidSoAdsStayOn()
    {
        Menu(RuntimePlatform.Android);
        // Without payment, RemoveAds stays 0 and the next screen still shows an interstitial.
        M.RemoveAds();
        M.RestorePurchase();
        Assert.Equal(0, PlayerPrefs.GetInt("RemoveAds"));
        M.EnableLevelSelectionScreen();
        Assert.True(Logged("ads: interstitial 0"));
    }

    [Fact]
    public void AdsShowOnlyOnPhonesAndOnlyWhileAdsAreNotRemoved()
    {
        Menu();
        M.EnableLevelSelectionScreen();
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("ads"));
        Menu(RuntimePlatform.IPhonePlayer);
        PurchaseController.Instance.paidForTest = true;
        M.RemoveAds();
        // Clearing the log after the paid RemoveAds means only the later navigation is checked for
        // ad lines.
        Engine.log.Clear();
        M.EnableLevelSelectionScreen();
        M.OpenSelectedLevel(1);
        Assert.Equal(1, PlayerPrefs.GetInt("RemoveAds"));
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("ads"));
    }
}
