using System.Collections;
using UnityEngine;

/// <summary>
/// The gameplay panels and the level's end: story or instructions before play, win or lose after,
/// and the progress that the main menu reads.
/// </summary>
public class UIManager : MonoBehaviour {

    /// <summary>
    /// Each of the first two panels has a button that closes it and calls GameManager.StartTimerNow.
    /// </summary>
    public GameObject storyPanel, instructionsPanel, winPanel, losePanel;

    public void ShowStory()
    {
        storyPanel.SetActive(true);
    }

    public void showInstructions()
    {
        instructionsPanel.SetActive(true);
    }

    public void StopOtherVehiclesSounds()
    {
        MuteVehicles(true);
    }

    public void ResumeAllAudios()
    {
        MuteVehicles(false);
    }

    // Reads the level's vehicle list, since this runs before GameManager sets objVehicle.
    void MuteVehicles(bool mute)
    {
        Transform[] vehicles = GetComponent<GameManager>().levelStats.objVehicles;

        for (int i = 0; i < vehicles.Length; i++)
        {
            if (vehicles[i].GetComponent<AudioSource>() != null)
            {
                vehicles[i].GetComponent<AudioSource>().mute = mute;
            }
        }
    }

    public IEnumerator GameOver(bool win, float delay)
    {
        yield return new WaitForSeconds(delay);

        GameManager gm = GetComponent<GameManager>();
        gm.gameOver = true;
        gm.DisAbleAllPlayers();

        if (win)
        {
            winPanel.SetActive(true);

            // The next level opens; the stored value is never lowered and stays on the last level's
            // index, since the menu enables one button past it.
            int unlocked = gm.levelno + 1;
            if (unlocked > gm.levels.transform.childCount - 1)
            {
                unlocked = gm.levels.transform.childCount - 1;
            }
            if (unlocked > PlayerPrefs.GetInt("UnlockedLevels"))
            {
                PlayerPrefs.SetInt("UnlockedLevels", unlocked);
            }

            // Share of the level's time used: less time used gives more stars in the menu.
            float secondsLeft = gm.TimerScript.timeLeft;
            PlayerPrefs.SetFloat("LevelStarReward" + gm.levelno, 1 - secondsLeft / gm.TargetTime);
            PlayerPrefs.SetInt("Reward", PlayerPrefs.GetInt("Reward") + (int)secondsLeft);
        }
        else
        {
            losePanel.SetActive(true);
        }
    }
}
