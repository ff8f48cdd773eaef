// Stand-ins for the outside packages and services that the game calls: Unity's Standard Assets, the car-controller
// and mini-map packages from the asset store, and the analytics, ad and billing services. Only the members that
// the game calls; a service prints what it would do.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Aeroplane
{
    public class AeroplaneController : MonoBehaviour
    {
        public Rigidbody m_Rigidbody;
    }

    public class AeroplaneAudio : MonoBehaviour
    {
        public AudioSource m_WindSoundSource, m_EngineSoundSource;
    }

    public class AeroplaneUserControl4Axis : MonoBehaviour { }
}

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class ThirdPersonUserControl : MonoBehaviour { }
}

namespace UnityStandardAssets.Cameras
{
    public class AutoCam : MonoBehaviour
    {
        public Transform m_Target;
    }
}

namespace UnityStandardAssets.Utility
{
    public class SmoothFollow : MonoBehaviour
    {
        public Transform target;
    }
}

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool canControl;
}

public class RCC_Camera : MonoBehaviour
{
    public RCC_CarControllerV3 playerCar;

    /// <summary>Takes as its car the scene's active car controller that can be controlled.</summary>
    public void SetCar()
    {
        foreach (RCC_CarControllerV3 car in FindObjectsOfType<RCC_CarControllerV3>())
            if (car.canControl)
                playerCar = car;
    }
}

public class bl_MiniMap : MonoBehaviour
{
    public GameObject m_Target;
}

public class bl_MiniMapItem : MonoBehaviour
{
    public bool markerShown = true;

    public void HideItem()
    {
        markerShown = false;
    }
}

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01) =>
            Engine.Log("analytics: " + progressionStatus + " " + progression01);
    }
}

public class ConsoliAds
{
    public static readonly ConsoliAds Instance = new ConsoliAds();

    public void ShowBanner(int sceneIndex) => Engine.Log("ads: banner " + sceneIndex);
    public void HideBanner() => Engine.Log("ads: banner hidden");
    public void ShowInterstitial(int sceneIndex) => Engine.Log("ads: interstitial " + sceneIndex);
}

/// <summary>
/// The store's billing answers unpaid: nothing is bought or restored. Only a test's own call sets paid.
/// </summary>
public class PurchaseController
{
    public static readonly PurchaseController Instance = new PurchaseController();

    public bool paidForTest;

    public void BuyProduct(int productIndex)
    {
        if (paidForTest && productIndex == 0)
            PlayerPrefs.SetInt("RemoveAds", 1);
        Engine.Log("billing: product " + productIndex + (paidForTest ? " bought" : " not bought (unpaid)"));
    }

    public void RestoreProduct() => Engine.Log("billing: nothing to restore (unpaid)");
}
