/*
 * Owns the player's save record and its lifecycle. Login fills it from the HTTP service or from
 * encrypted PlayerPrefs, each item count change saves it, and a once-per-second tick regenerates
 * item 1001 from server time. Save writes encrypted JSON locally every time but uploads at most
 * once per 60 seconds. When it skips the upload, uploadPending stays set so that Update or UnInit
 * push the data later, and a failed upload sets it again. Check repairs null parts of a loaded
 * record and seeds starting items from game setting 102 when the item map is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TinyJson;
using GameCore;
using miraTo;

namespace GameLogic
{
// n分钟恢复一次活力
// 总时间叠加，活力固定时间获得

    public class PlayerData : CSingleton<PlayerData>
    {
        /// <summary>
        /// Regeneration interval in seconds (600); Update truncates it to int when stepping
        /// lastProductTime.
        /// </summary>
        public static float Period = 60 * 10;
        public static float timeScale = 1f;
        
        public SvrData data;

        public WebConfig web = new WebConfig();

        public bool login = false;

        /// <summary>
        /// lastUpdateTime limits Update to one pass per second of Time.time; lastSaveTime marks the
        /// last upload start and drives the 60 second upload limit.
        /// </summary>
        public float lastUpdateTime;
        public float lastSaveTime;
        /// <summary>
        /// Set by every Save and by a failed upload; cleared whenever an upload starts.
        /// </summary>
        private bool uploadPending;
        
        protected override void Init()
        {
            base.Init();
            
            // Ties the per-frame tick to the hotfix update event; UnInit removes the handler.
            HotfixMgr.Instance.onUpdate += Update;
        }

        protected override void UnInit()
        {
            base.UnInit();
            
            HotfixMgr.Instance.onUpdate -= Update;
            
            // Save first writes the final state locally. If the 60 second limit held the upload
            // back, the stored PlayerPrefs copy is uploaded directly, bypassing that limit.
            Save();
            if (uploadPending)
                Upload(PlayerPrefs.GetString("PlayerData"));
        }

        private void Upload(string json)
        {
            lastSaveTime = Time.time;
            // Cleared before the request so that a nonzero result code in the callback can set it
            // back and a later Update retries.
            uploadPending = false;
            UniHttp.SaveData(json, (code, msg) =>
            {
                if (code != 0)
                    uploadPending = true;
            });
        }

        private void Update()
        {
            if (Time.time - lastUpdateTime < 1)
                return;
            
            lastUpdateTime = Time.time;

            // A pending upload is retried through Save once more than 60 seconds have passed,
            // which serializes the current data again.
            if (uploadPending && Time.time - lastSaveTime > 60)
                Save();
            
            if(!login)
                return;

            // Regeneration needs a server time; 0 means none is known yet, so nothing is produced.
            int svrTime = TimeManager.Instance.GetServerCurTime();
            if(svrTime == 0)
                return;
            {
                ItemData item = GetItemById(1001);
                if (item.num < item.maxNum)
                {
                    // Catches up one unit for each whole period since lastProductTime. With Period
                    // 600, lastProductTime 1000, svrTime 2300 and num 3 of max 5, the steps at
                    // 1600 and 2200 bring num to 5, and reaching max stamps lastProductTime as
                    // 2300 and stops. Each step saves and broadcasts through SetNum.
                    while (svrTime >= (item.lastProductTime + (int)Period))
                    {
                        item.SetNum(item.num + 1);
                        item.lastProductTime += (int)Period;
                        if (item.num >= item.maxNum)
                        {
                            item.lastProductTime = svrTime;
                            break;
                        }
                    }
                }
                else
                {
                    // While the item is at or above max, the stamp is pinned to now, so counting
                    // restarts from the moment the count drops below max.
                    item.lastProductTime = svrTime;
                }
            }
        }

        /// <summary>
        /// Seconds since the Unix epoch from the device clock, truncated to int.
        /// </summary>
        public int GetLocalUtcTimestamp()
        {
            DateTime beginTime = new DateTime(1970, 1, 1);
            int dt = (int)(DateTime.UtcNow - beginTime).TotalSeconds;
            return dt;
        }
        
        public void RequestLogin(Action<bool> callback)
        {
            // The server time recorded here comes from the local UTC clock.
            SetServerTime();
            UniHttp.Instance.openid = SystemInfo.deviceUniqueIdentifier;
            UniHttp.Instance.token = "fuck";
            
            Load(callback);
        }

        private void SetServerTime()
        {
            int svrTime = GetLocalUtcTimestamp();
            CSingleton<GameDataMgr>.Instance.SetServerTime(svrTime);
        }

        public bool LocalLogin()
        {
            string json = PlayerPrefs.GetString("PlayerData");
            // Very short strings, including the empty default for a missing key, count as no save.
            if(json.Length < 10)
                return false;
            
            // A decryption or parse failure returns false and leaves login unset.
            try
            {
                json = StringUtils.Decrypt(json);
                data = TinyJson.JSON.JSONParser.FromJson<SvrData>(json);
            }
            catch (Exception)
            {
                return false;
            }

            // Login and the enter-game analytics event follow only a successful parse; the cached
            // web config is applied afterwards.
            login = true;
            SdkMgr.Get(SdkID.AppsFlyer).SendMessage("af_enter_game");
            
            string webCfgJson = PlayerPrefs.GetString("ServerWebCfg");
            LoadWebCfg(webCfgJson);
            return true;
        }
        
        public void LoadWebCfg(string strContent)
        {
            // Empty content is ignored, so an empty cache leaves the current config as it is;
            // other content is parsed, then cached for LocalLogin.
            if (strContent.Length > 0)
            {
                web.ParseWebConifg(strContent);
                PlayerPrefs.SetString("ServerWebCfg", strContent);
            }
        }

        public void Load(Action<bool> callback)
        {
            UniHttp.LoadData((code, json) =>
            {
                try
                {
                    // A nonzero code reports false and leaves data alone. With code 0, an empty
                    // payload keeps any existing data, and a null record is replaced with a new
                    // one before Check fills in defaults.
                    if(code == 0)
                    {
                        if (!string.IsNullOrEmpty(json))
                        {
                            json = StringUtils.Decrypt(json);
                            data = TinyJson.JSON.JSONParser.FromJson<SvrData>(json);
                        }
                        if (data == null)
                        {
                            data = new SvrData();
                        }

                        data.Check();
                        foreach (var p in data.itemMap)
                        {
                            int num = p.Value.num;
                            p.Value.SetNum(num);
                        }
                        
                        login = true;
                        
                        callback(true);
                    }
                    else
                    {
                        callback(false);
                    }
                }
                catch (Exception)
                {
                    // Failures in decryption, parsing or Check are reported as false.
                    callback(false);
                }
            });
        }

        public void Clear()
        {
            // Deletes every PlayerPrefs key, including the sound, music and web config keys, then
            // starts a fresh record that Check seeds with starting items.
            PlayerPrefs.DeleteAll();
            data.dailyData.Clear();
            data = new SvrData();
            
            data.Check();
        }

        public void Save()
        {
            if(data == null)
                return;
            
            // The local copy is always written. With an upload at 0s, saves at 10s and 30s only
            // write locally and leave uploadPending set; the first Update tick past 60s then
            // uploads the current data.
            string json = TinyJson.JSON.JSONWriter.ToJson(data);
            json = StringUtils.Encrypt(json);
            uploadPending = true;
            if (Time.time - lastSaveTime > 60)
            {
                Upload(json);
            }
            
            PlayerPrefs.SetString("PlayerData", json);
        }

        public ItemData GetItemById(int id)
        {
            // An unknown id is added with count 0 and returned, so callers never get null.
            if (!data.itemMap.TryGetValue(id, out var item))
            {
                item = new ItemData(id, 0);
                data.itemMap.Add(id, item);
                item.SetNum(0);
            }

            return item;
        }
        
        public void UseItem(int id, int num, Action sucCallback = null, Action failCallback = null)
        {
            // A zero or negative amount does nothing and calls neither callback; too little stock
            // calls failCallback and leaves the count unchanged.
            if(num <= 0) return;
            ItemData item = GetItemById(id);
            if (item.num < num)
            {
                failCallback?.Invoke();
            }

            else
            {
                item.SetNum(item.num - num);
                sucCallback?.Invoke();
            }
        }
        
        public void AddItemNum(int id, int num)
        {
            var item = GetItemById(id);
            // num may be negative, and the result isn't clamped to zero or maxNum.
            item.SetNum(item.num + num);
        }

        public bool IsNoAD()
        {
            // Ownership means item 3001 is present in the map, whatever its count.
            return data.itemMap.ContainsKey(3001);
        }

        public void OnRechargeSuccess(string sku)
        {
            pb2.t_Coins rechargeCfg = null;
            pb2.t_Offers offCfg = null;
            string[] arrLogParam = new string[5];
            // The coin and offer tables are both searched for the sku. If both match, the offer's
            // id and price overwrite the log parameters, while the shop is still given the coin
            // entry. Only the first two of the five log slots are filled.
            for (int i = 0; i < CSingleton<GameDataMgr>.Instance.cfg.Coins.Count; i++)
            {
                pb2.t_Coins cfg = CSingleton<GameDataMgr>.Instance.cfg.Coins[i];
                if (cfg.GoogleID == sku)
                {
                    rechargeCfg = cfg;
                    arrLogParam[0] = cfg.GoogleID;
                    arrLogParam[1] = cfg.Price;
                    break;
                }
            }
            for (int i = 0; i < CSingleton<GameDataMgr>.Instance.cfg.Offers.Count; i++)
            {
                pb2.t_Offers cfg = CSingleton<GameDataMgr>.Instance.cfg.Offers[i];
                if (cfg.GoogleID == sku)
                {
                    offCfg = cfg;
                    arrLogParam[0] = cfg.GoogleID;
                    arrLogParam[1] = cfg.Price;
                    break;
                }
            }
            SdkMgr.Get(SdkID.AppsFlyer).SendMessage("af_purchase", arrLogParam);

            // A closed shop is opened first and gets the result in the open callback. "1" marks a
            // coin purchase and "0" an offer; offCfg is null when nothing matched.
            if (!UIMgr.Get(UUID.Shop).isOpen)
            {
                UIMgr.Open(UUID.Shop, _ =>
                {
                    var shopUI = UIMgr.Get(UUID.Shop);
                    if (rechargeCfg != null)
                    {
                        shopUI.Call("BuyItemResult", "1", rechargeCfg);
                    }
                    else
                    {
                        shopUI.Call("BuyItemResult", "0", offCfg);
                    }
                });
            }
            else
            {
                var shopUI = UIMgr.Get(UUID.Shop);
                if (rechargeCfg != null)
                {
                    shopUI.Call("BuyItemResult", "1", rechargeCfg);
                }
                else
                {
                    shopUI.Call("BuyItemResult", "0", offCfg);
                }
            }
        }
    }

    /// <summary>
    /// Serialized save record; fields can come back null from JSON, and Check replaces them.
    /// </summary>
    public class SvrData
    {
        public Dictionary<int, ItemData> itemMap = new Dictionary<int, ItemData>();
        public Dictionary<int, LevelData> lvMap = new Dictionary<int, LevelData>();
        
        public DailyData dailyData = new DailyData();
        public SinginData singin = new SinginData();

        /// <summary>
        /// Creates and stores an empty entry for an unseen level id, so lookups never return null.
        /// </summary>
        public LevelData GetLvDataByID(int id)
        {
            if (!lvMap.TryGetValue(id, out var data))
            {
                data = new LevelData();
                lvMap.Add(id, data);
            }

            return data;
        }

        /// <summary>
        /// Highest key among passed levels, or 0 when none is passed: passes on 1, 2 and 5 give 5
        /// even if 3 and 4 aren't passed.
        /// </summary>
        public int GetMaxPassLv()
        {
            int maxLv = 0;
            foreach (var pair in lvMap)
            {
                if (pair.Value.isPass)
                {
                    maxLv = Mathf.Max(maxLv, pair.Key);
                }
            }
            return maxLv;
        }

        public void Check()
        {
            if (itemMap == null)
            {
                itemMap = new Dictionary<int, ItemData>();
            }
            
            if (lvMap == null)
            {
                lvMap = new Dictionary<int, LevelData>();
            }
            
            if (singin == null)
            {
                singin = new SinginData();
            }

            if (dailyData == null)
            {
                dailyData = new DailyData();
            }

            // Seeds items only when the map is empty. Setting 102 holds id/count pairs, so [1001,
            // 5, 2001, 3] adds 1001 with 5 and 2001 with 3. The Count - 1 bound skips a trailing
            // odd value, and a repeated id makes Add throw.
            if (itemMap.Count == 0)
            {
                itemMap = new Dictionary<int, ItemData>();
                pb2.t_GameSetting runBeginItems =
                    CSingleton<GameDataMgr>.Instance.cfg.GetGameSettingById(102);
                for (int i = 0; i < runBeginItems.IntArrValue.Count - 1; i += 2)
                {
                    int itemId = runBeginItems.IntArrValue[i];
                    int itemNum = runBeginItems.IntArrValue[i + 1];
                    var item = new ItemData(itemId, itemNum);
                    itemMap.Add(itemId, item);
                    item.SetNum(itemNum);
                }
            }
            singin.Check();
            dailyData.Check();
        }
    }

    public class ItemData
    {
        public int id;
        public int lastProductTime; 
        
        /// <summary>
        /// The config is looked up on first access and then cached; JsonIgnore keeps the property
        /// out of the save JSON.
        /// </summary>
        private pb2.t_Item _cfg;
        [TinyJson.JSON.JsonIgnore]
        public pb2.t_Item cfg
        {
            get
            {
                if (_cfg == null)
                {
                    _cfg = CSingleton<GameDataMgr>.Instance.cfg.GetItemById(id);
                }
                
                return _cfg;
            }
        }

        /// <summary>
        /// An item without config has max 0, so PlayerData's regeneration treats it as full.
        /// </summary>
        public int maxNum => (cfg == null)? 0 : cfg.MaxNum;
        public int num = -1; //第一次初始化
        
        public ItemData() { }

        public ItemData(int id, int num)
        {
            this.id = id;
            this.num = num;
        }

        /// <summary>
        /// An unchanged value returns early. Any other change saves the whole record and broadcasts
        /// ON_ITEM_UPDATE.
        /// </summary>
        public void SetNum(int newNum)
        {
            if(num == newNum)
                return;

            num = newNum;
            PlayerData.Instance.Save();
            CSingleton<EventRouter>.Instance.BroadCastEvent(EventID.ON_ITEM_UPDATE);
        }
    }

    public class LevelData
    {
        public bool isPass;
        public int maxStar;
        public int maxCombo;

        public int todaySaveMe1;
        public int todaySaveMe2;
        public int timestamp;
        
        /// <summary>
        /// Both daily counters reset when the day of month of the current server time differs from
        /// that of the stored timestamp, both taken in local time. A stamp from the 3rd checked on
        /// the 4th zeroes both counters and stores the new time. Check itself doesn't save.
        /// </summary>
        public void Check()
        {
            int curTime = CSingleton<GameDataMgr>.Instance.GetCurrentSvrTime();
            DateTime today = Utility.ToUtcTime2Local(curTime);
            DateTime last = Utility.ToUtcTime2Local(timestamp);
            if (today.Day != last.Day)
            {
                timestamp = curTime;
                todaySaveMe1 = 0;
                todaySaveMe2 = 0;
            }
        }

        public int GetTodaySaveMeByVideo()
        {
            return todaySaveMe1;
        }

        public void AddTodaySaveMeByVideo()
        {
            // Each increment saves at once; counts return to zero only through Check.
            todaySaveMe1++;
            PlayerData.Instance.Save();
        }
        
        public int GetTodaySaveMeByDiamond()
        {
            return todaySaveMe2;
        }

        public void AddTodaySaveMeByDiamond()
        {
            todaySaveMe2++;
            PlayerData.Instance.Save();
        }
    }
}
