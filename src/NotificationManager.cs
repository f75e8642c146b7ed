/*
 * A lazily created singleton, not a component, that tracks scheduled local-notification IDs and
 * persists them in PlayerPrefs under one key. The constructor loads the saved list before
 * registering events, so the list exists before any other method runs. ClearLocalNotifications
 * empties the list and saves it. ClearRemoteNotifications zeroes the badge, then cancels remote
 * notifications. The callback region logs registration results and received notifications, and the
 * Core-prefixed handlers forward to those logging methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameLogic;

public class NotificationManager
{
    private bool _remoteNotificationRegisteredOnce = false;

    private List<int> notificationIds;

    private static NotificationManager _instance = null;

    private static readonly object padlock = new object();

    public static NotificationManager Instance
    {
        get
        {
            // The lock ensures only one instance is created even if several threads read Instance
            // for the first time at once.
            lock (padlock)
            {
                if (_instance == null)
                {
                    _instance = new NotificationManager();
                }
                return _instance;
            }
        }
    }

    private bool remoteNotificationRegistedOnce
    {
        get
        {
            return _remoteNotificationRegisteredOnce;
        }
    }

    private string notificationIdsKey = "NotificationIds";

    const string gcmSenderId = "GCM_SENDER_ID_PLACEHOLDER";

    private const int defaultNotificationStartIndex = 4500;
    private const int specialPackNotificationStartIndex = 4700;
    private const int timedGiftNotificationStartIndex = 4800;

    public NotificationManager()
    {
        LoadNotificationIds();

        RegisterEvents();
    }

    #region Remote Notification
    public void RegisterRemoteNotification()
    {

    }

    public void UnregisterRemoteNotifications()
    {

    }

    public void CancelAllRemoteNotifications()
    {

    }

    public int GetBadgeCount()
    {
        return 0;
    }

    public void SetBadgeCount(int count)
    {

    }
    #endregion

    #region Local Notification
    public void AddLocalNofifications()
    {
    }

    public void ClearLocalNotifications()
    {
        ClearAllNotificationIds();
        SaveNotificationIds();
    }

    public void ClearRemoteNotifications()
    {
        SetBadgeCount(0);
        CancelAllRemoteNotifications();
    }

    private void AddLocalNotification(string alertBody, DateTime fireDate, int notificationId)
    {

    }
    #endregion

    #region Saving & Loading
    void LoadNotificationIds()
    {
        notificationIds = new List<int>();
        // A missing key yields an empty string, which leaves the list empty.
        string ids = PlayerPrefs.GetString(notificationIdsKey);
        if (!string.IsNullOrEmpty(ids))
        {
            // A null result from the converter leaves the list empty instead of failing.
            int[] intIds = miraTo.Utils.ConvertToIntArray(ids);
            if (intIds != null)
            {
                for (int i = 0; i < intIds.Length; i++)
                {
                    notificationIds.Add(intIds[i]);
                }
            }
        }
    }

    void SaveNotificationIds()
    {
        string ids = string.Empty;
        // A null or empty list is saved as an empty string, which LoadNotificationIds reads back
        // as no IDs.
        if (notificationIds != null && notificationIds.Count > 0)
        {
            ids = miraTo.Utils.ConvertToString(notificationIds.ToArray());
        }
        // Ids are written to PlayerPrefs on every save, including the empty string, so a cleared
        // list replaces any earlier stored value.
        PlayerPrefs.SetString(notificationIdsKey, ids);
    }

    void ClearAllNotificationIds()
    {
        if (notificationIds != null)
        {
            notificationIds.Clear();
        }
    }
    #endregion

    #region Callbacks
    void OnRemoteRegistrationSucceeded(string registrationId)
    {
        Debug.Log("RemoteRegistrationSucceeded: " + registrationId);
    }

    void OnRemoteRegistrationFailed(string error)
    {
        Debug.Log("RemoteRegistrationFailed: " + error);
    }

    void OnRemoteNotificationReceived(Dictionary<string, object> notifications)
    {
        Debug.Log("RemoteNotificationReceived: " + notifications);
    }

    void OnLocalNotificationReceived(string extraData)
    {
        Debug.Log("LocalNotificationReceived: " + extraData);
    }

    /// <summary>
    /// These handlers add nothing of their own; each passes its argument straight to the matching
    /// logging method.
    /// </summary>
    void OnCoreRemoteRegistrationSucceeded(string registrationId)
    {
        OnRemoteRegistrationSucceeded(registrationId);
    }

    void OnCoreRemoteRegistrationFailed(string error)
    {
        OnRemoteRegistrationFailed(error);
    }

    void OnCoreRemoteNotificationReceived(Dictionary<string, object> dict)
    {
        OnRemoteNotificationReceived(dict);
    }

    void OnCoreLocalNotificationReceiventEvent(string extraData)
    {
        OnLocalNotificationReceived(extraData);
    }
    #endregion

    void RegisterEvents()
    {

    }
}
