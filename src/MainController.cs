/*
 * Keeps one controller alive across scene loads: the first instance claims the static slot, and
 * later copies destroy themselves. It restores a no-energy flag from PlayerPrefs. It drives the
 * NotificationManager singleton when the app pauses, resumes or quits. It also defers a
 * save-failure popup: a failed save only sets a pending flag, which the next scene change turns
 * into an open popup until the close handler clears it.
 */
using UnityEngine;
using GameCore;
using GameLogic;

public class MainController : MonoBehaviour
{
    private static MainController _instance;

    private NotificationManager notificationManager;

    private bool showUserDataFailedPopup = false;
    private bool isUserDataFailedPopupOpen = false;

    private bool _userHasNoEnergy = false;

    [Header("Prefabs")]
    public GameObject waitIndicatorPrefab;

    public static MainController Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            // Only the surviving instance runs Init, so the child object and the notification
            // hookup are created once.
            _instance = this;
            DontDestroyOnLoad(transform.gameObject);
            Init();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnEnable()
    {
        EventManager.OnSceneChanged += OnSceneChanged;
        EventManager.OnUserDataSaveFailed += OnUserDataSaveFailed;
    }

    void OnDisable()
    {
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        UnsubscribeEvent();
    }

    void UnsubscribeEvent()
    {
        EventManager.OnSceneChanged -= OnSceneChanged;
        EventManager.OnUserDataSaveFailed -= OnUserDataSaveFailed;
    }

    private void Init()
    {
        GameObject socialObj = new GameObject("GameSparks");
        socialObj.transform.parent = transform;

        // If the key is missing, the flag defaults to true. Otherwise only the stored string "1"
        // counts as true.
        _userHasNoEnergy = PlayerPrefs.HasKey("UserHasNoEnergy") ? (PlayerPrefs.GetString("UserHasNoEnergy") == "1" ? true : false) : true;

        notificationManager = NotificationManager.Instance;
    }


    void Start()
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (notificationManager != null)
        {
            // Pausing queues local notifications. Resuming clears the saved local IDs, zeroes the
            // badge and cancels remote notifications.
            if (pauseStatus)
            {
                notificationManager.AddLocalNofifications();
            }
            else
            {
                notificationManager.ClearLocalNotifications();
                notificationManager.ClearRemoteNotifications();
            }
        }
    }

    void OnApplicationQuit()
    {
        notificationManager.AddLocalNofifications();
    }

    void SetUserHasNoEnergy(bool status)
    {
        if (_userHasNoEnergy != status)
        {
            _userHasNoEnergy = status;

            // Writes only when the value changes, using the same "1"/"0" format that Init reads
            // back.
            PlayerPrefs.SetString("UserHasNoEnergy", status ? "1" : "0");
        }
    }

    void SetScreenResolution()
    {
    }

    private void ShowUserDataSaveFailPopup()
    {
        showUserDataFailedPopup = false;
        isUserDataFailedPopupOpen = true;
    }

    private void OnUserDataSaveFailed()
    {
        // While a popup is open, further failures are dropped rather than queued for the next
        // scene change.
        if (!isUserDataFailedPopupOpen)
        {
            showUserDataFailedPopup = true;
        }
    }

    private void OnUserDataSaveFaildPopupClose()
    {
        isUserDataFailedPopupOpen = false;
    }

    private void OnSceneChanged(string sceneName)
    {
        // A failure that arrives while a popup is open leaves nothing pending, so closing the
        // popup does not reopen it.
        if (showUserDataFailedPopup && !isUserDataFailedPopupOpen)
        {
            ShowUserDataSaveFailPopup();
        }
    }

    void OnScreenLock()
    {
    }

    void OnScreenUnlock()
    {
    }
}
