/*
 * Estimates server time in whole seconds. One request fills a static timestamp, and later reads
 * add the milliseconds counted by Environment.TickCount since that sync. A good sync also saves
 * the timestamp and tick count in PlayerPrefs. When a reply is unusable, the time is rebuilt from
 * that saved pair. GetTime only requests while the timestamp is 0, and ClearTime resets it.
 */
using GameCore;
using System;
using UnityEngine;

//要得到准确时间,需向服务器发送请求.开局请求一次,切回前台请求一次
public class TimeManager
{
    public static readonly string m_serverTimeURL = "https://time.gameservice.example/h5/data/get_time.php";

    public static int m_curServerTimeStamp = 0;
    public static float m_unityStartUpSpan = 0f;
    public static int m_nLastSyncBootTime = 0;

    private static TimeManager _Instance;

    public static TimeManager Instance
    {
        get
        {
            if (null == _Instance) { _Instance = new TimeManager(); }
            return _Instance;
        }
    }

    public void Init()
    {
        GetTime();//先拿一次
    }

    // 获取精确时间戳
    public int GetServerCurTime()
    {
        if (0 == m_curServerTimeStamp) { return 0; }

        // Integer division drops partial seconds: a sync at 1600000000 with 2500 ms elapsed reads
        // 1600000002.
        int deltaT = System.Environment.TickCount - m_nLastSyncBootTime;
        return m_curServerTimeStamp + deltaT / 1000;
    }

    public System.DateTime GetServerCurTimeDt()
    {
        System.DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        System.DateTime curTime = startTime.AddSeconds(GetServerCurTime());

        return curTime;
    }

    private void OnRecvServerTime(int curTimeStamp)
    {
        // Values of 1500000000 or less, including the 0 left by a failed parse in GetTime, take
        // the fallback branch.
        if (curTimeStamp > 1500000000) // 使用服务器时间
        {
            m_curServerTimeStamp = curTimeStamp;
            m_unityStartUpSpan = Time.realtimeSinceStartup;
            m_nLastSyncBootTime = System.Environment.TickCount;

            PlayerPrefs.SetInt("SysStart", System.Environment.TickCount);
            PlayerPrefs.SetInt("ServerSyncTime", m_curServerTimeStamp);
            PlayerPrefs.SetInt("ReBootTime", m_nLastSyncBootTime);
        }
        else
        {
            int lastSyncServerTime = PlayerPrefs.GetInt("ServerSyncTime");
            int lastSysStart = PlayerPrefs.GetInt("SysStart");
            if (lastSysStart == 0)
            {
                CSingleton<GameLogic.PlayerData>.Instance.login = false;
                return;
            }
            // A saved tick count above the current one means the counter restarted after saving.
            // In that case, as with no saved value, time is not rebuilt and the login flag is
            // cleared.
            if (lastSysStart > System.Environment.TickCount)
            {
                CSingleton<GameLogic.PlayerData>.Instance.login = false;
                return;
            }
            // Example: saved ServerSyncTime 1600000000 and SysStart 10000, with TickCount now
            // 70000, give 1600000060. The sync tick is then set to now, so later reads add only
            // new elapsed time.
            m_curServerTimeStamp = (System.Environment.TickCount - lastSysStart) / 1000 + lastSyncServerTime;
            m_nLastSyncBootTime = System.Environment.TickCount;//防止服务器繁忙不返回时间用了错误的时间
        }
    }

    public void ClearTime()
    {
        m_curServerTimeStamp = 0;
    }

    public void GetTime()
    {
        if (0 != m_curServerTimeStamp) { return; }

        UniHttp.Instance.GetCurrentTime(delegate (int nCode, string strTxt)
        {
            int curTimeStamp = 0;
            int.TryParse(strTxt, out curTimeStamp);
            OnRecvServerTime(curTimeStamp);
        });
    }
}
