/*
 * Offers one online gift at a time: the enabled gift with the shortest wait among those unlocked
 * by the highest passed level and not yet in the received list. Picking a gift stores the current
 * server time as its start, and the gift becomes collectable once WaitTime has passed since then.
 * Claiming it through CollectGift(cfg) records its ID, saves, and picks the next gift, which
 * restarts the timer.
 */
using pb2;
using System;
using System.Collections.Generic;
using GameCore;
using GameLogic;
using UnityEngine;

public class OnlineGiftMgr : CSingleton<OnlineGiftMgr>
{
    List<t_OnlineGift> list = new List<t_OnlineGift>();

    public List<int> hasReceiveGift
    {
        get
        {
            return PlayerData.Instance.data.dailyData.gift;
        }
    }

    public void CheckGift()
    {
        // A pending gift is kept as it is, so repeated HasGift calls do not restart its timer.
        if (gift != null) return;
        var maxLv = PlayerData.Instance.data.GetMaxPassLv();
        var curTime = GameDataMgr.Instance.GetCurrentSvrTime();
        list.Clear();
        foreach (var col in GameDataMgr.Instance.cfg.OnlineGift)
        {
            if (col.Status && col.Condition1 <= maxLv && !hasReceiveGift.Contains(col.ID))
            {
                if (!list.Contains(col))
                {
                    list.Add(col);
                }
            }
        }
        // List.Sort is not stable, so gifts with equal WaitTime come out in no fixed order.
        list.Sort((x, y) =>
        {
            return x.WaitTime.CompareTo(y.WaitTime);
        });
        if (list.Count > 0)
        {
            gift = list[0];
            PlayerData.Instance.data.dailyData.giftTime = curTime;
        }
    }

    private t_OnlineGift gift;

    public bool HasGift()
    {
        CheckGift();
        return gift != null;
    }

    /// <summary>
    /// Returns the pending gift only once its wait is over; the gift stays pending until
    /// CollectGift(cfg) is called.
    /// </summary>
    public t_OnlineGift CollectGift()
    {
        if (!CanCollectGift())
        {
            return null;
        }
        return gift;
    }

    public void CollectGift(t_OnlineGift cfg)
    {
        hasReceiveGift.Add(cfg.ID);
        PlayerData.Instance.Save();
        gift = null;
        CheckGift();
    }

    public bool CanCollectGift()
    {
        if (gift == null) return false;
        var cfg = gift;
        var curTime = GameDataMgr.Instance.GetCurrentSvrTime();
        var lastTime = PlayerData.Instance.data.dailyData.giftTime;
        var lastCost = cfg.WaitTime - (int)(curTime - lastTime);
        if (lastCost < 0)
        {
            lastCost = 0;
        }
        return lastCost <= 0;
    }

    public string GetTimerString()
    {
        if (gift == null) return null;
        var cfg = gift;
        var curTime = GameDataMgr.Instance.GetCurrentSvrTime();
        var lastTime = PlayerData.Instance.data.dailyData.giftTime;
        var lastCost = cfg.WaitTime - (int)(curTime - lastTime);
        if (lastCost < 0)
        {
            lastCost = 0;
        }
        // Remaining time split by 60 into two-digit parts; for example, 125 gives 02:05 and 3700
        // gives 61:40.
        return string.Format("{0:D2}:{1:D2}",lastCost / 60, lastCost % 60);//此处不可以使用TimeSpan格式化字符串
    }
}
