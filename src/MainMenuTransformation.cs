using UnityEngine;

/// <summary>
/// The menu's transforming robot; MainMenu shows it again on the main screen.
/// </summary>
public class MainMenuTransformation : MonoBehaviour {

    public void DisableTransformation()
    {
        gameObject.SetActive(false);
    }
}
