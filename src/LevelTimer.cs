using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the level's time down once play starts; the level is lost when it runs out.
/// </summary>
public class LevelTimer : MonoBehaviour {

    public Text timerText;

    /// <summary>
    /// Seconds left; UIManager reads it for the level's stars and points.
    /// </summary>
    [HideInInspector]
    public float timeLeft;

    private bool running;

    public void StartTimer(float seconds)
    {
        timeLeft = seconds;
        running = true;
    }

    // Update is called once per frame
    void Update () {
        if (!running || GameManager.instance.gameOver)
        {
            return;
        }

        timeLeft -= Time.deltaTime;

        // running is cleared so the level is lost only once.
        if (timeLeft <= 0)
        {
            timeLeft = 0;
            running = false;
            GameManager.instance.GameLoseDelay();
        }

        timerText.text = ((int)timeLeft).ToString();
    }
}
