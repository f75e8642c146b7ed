/*
 * Keeps per-player daily counters and a sign-in streak, both tied to the next local midnight
 * computed from the server clock, plus a PlayerPrefs wrapper whose keys are scoped by user id.
 * DailyData.Check compares the server time with the stored reset time and calls Clear once it has
 * passed; Clear zeroes the counters and schedules the next reset. SinginData allows sign-in from
 * nextSinginTime on, drops the streak when the current day differs from that time's day, and
 * DoSingin advances the streak and schedules the next day. Clear and DoSingin both call
 * PlayerData's Save after changing state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameCore;

namespace GameLogic {
    public class DailyData {
        public int timestamp;
        public int addEnergyUseVideo;
        public int seeVideo;
        public List<int> gift = new List<int>();
        public int giftTime;
        public int seeVideoTime;
        public int currentRelive;

        public void Check() {
            // Check replaces a null gift list with an empty one before anything reads it.
            if (gift == null) {
                gift = new List<int>();
            }
            int time = TimeManager.Instance.GetServerCurTime();
            // Clear overwrites timestamp with the next reset time, so the assignment just above is
            // replaced before this method returns.
            if (time > timestamp) {
                timestamp = time;
                Clear();
            }
        }
        public void Clear() {
            timestamp = 0;
            gift.Clear();
            giftTime = 0;
            currentRelive = 0;
            seeVideo = 0;
            // Unlike the other counters, this one is refilled from game setting 106 on each reset
            // instead of being zeroed.
            addEnergyUseVideo = CSingleton<GameDataMgr>.Instance.cfg.GetGameSettingById(106).IntValue; ;

            DateTime time = Utility.ToUtcTime2Local(TimeManager.Instance.GetServerCurTime());
            // A DateTime built from year, month and day has Kind Unspecified, which
            // ToUniversalTime treats as local; for example 15:00 on the 5th gives local 00:00 on
            // the 6th, which is converted to UTC before one second is added.
            DateTime d2 = new DateTime(time.Year, time.Month, time.Day).AddDays(1);
            DateTime start = new DateTime(1970, 1, 1);
            // The device's next local midnight in Unix seconds, one second past it.
            int toTime = (int)(d2.ToUniversalTime() - start).TotalSeconds + 1;
            timestamp = toTime;
            CSingleton<PlayerData>.Instance.Save();
            DateTime t2 = Utility.ToUtcTime2Local(timestamp);
            Debug.Log("下次重置时间:" + t2.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }
    public class SinginData {
        public int maxSinginDay;
        public int nextSinginTime;
        public bool IsEnableSingin() {
            int time = TimeManager.Instance.GetServerCurTime();
            // A server time of 0 blocks sign-in outright; otherwise sign-in opens once the stored
            // time is reached, and a cleared nextSinginTime of 0 opens it at once.
            if (time == 0) {
                return false;
            }
            return time >= nextSinginTime;
        }
        public void Clear() {
            maxSinginDay = 0;
            nextSinginTime = 0;
        }

        public void Check() {
            if (IsEnableSingin()) {
                DateTime time = Utility.ToUtcTime2Local(TimeManager.Instance.GetServerCurTime());
                DateTime t2 = Utility.ToUtcTime2Local(nextSinginTime);
                // Only the day of the month is compared: with nextSinginTime at 00:00:01 on the
                // 6th, a check on the 6th keeps the streak, while a check on the 7th resets it to
                // 0.
                if (time.Day != t2.Day) {
                    maxSinginDay = 0;
                }
            }
        }

        public void DoSingin() {
            ++maxSinginDay;
            // The streak cycles through 0 to 6; from 6 the increment gives 7, which wraps back to
            // 0.
            if (maxSinginDay >= 7) {
                maxSinginDay = 0;
            }

            DateTime time = Utility.ToUtcTime2Local(TimeManager.Instance.GetServerCurTime());
            DateTime d2 = new DateTime(time.Year, time.Month, time.Day).AddDays(1);
            DateTime start = new DateTime(1970, 1, 1);
            // The device's next local midnight in Unix seconds, one second past it.
            int toTime = (int)(d2.ToUniversalTime() - start).TotalSeconds + 1;
            nextSinginTime = toTime;
            CSingleton<PlayerData>.Instance.Save();
            DateTime t2 = Utility.ToUtcTime2Local(nextSinginTime);
            Debug.Log("下次签到时间:" + t2.ToString("yyyy-MM-dd HH:mm:ss"));

        }
    }
    public class UserData {
        public string userID;

        public UserData(string userid) {
            userID = userid;
        }

        /// <summary>
        /// Scopes keys per user; for example userID "u1" and key "sound" give "[u1]sound", so
        /// different users on one device keep separate values.
        /// </summary>
        private string MakeKey(string key) {
            return string.Format("[{0}]{1}", userID, key);
        }

        public bool GetBool(string key) {
            // A missing key reads as false, and so does any stored int other than 1.
            return PlayerPrefs.GetInt(MakeKey(key), 0) == 1;
        }

        public void SetBool(string key, bool v) {
            PlayerPrefs.SetInt(MakeKey(key), v ? 1 : 0);
        }

        public int GetInt(string key) {
            return PlayerPrefs.GetInt(MakeKey(key), 0);
        }

        public void SetInt(string key, int v) {
            PlayerPrefs.SetInt(MakeKey(key), v);
        }

        public string GetString(string key) {
            return PlayerPrefs.GetString(MakeKey(key), "");
        }

        public void SetString(string key, string v) {
            PlayerPrefs.SetString(MakeKey(key), v);
        }
    }
}
