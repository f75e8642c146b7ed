/*
 * Holds game-wide state in a singleton: the config tables, a user record keyed by the device id
 * and the parsed level data, plus sound and music toggles kept in PlayerPrefs. Init creates the
 * tables and user record. LoadUserSettings runs afterwards to read the saved toggles and start
 * level loading. Level bytes load from an asset bundle, are parsed on a background worker, and
 * only then is SDK startup queued on a timer, so levelData stays null until that chain ends.
 * Server time is held as a snapshot plus the realtime that has passed since it was set.
 */
using miraTo;
using TinyJson;
using UnityEngine;
using GameCore;

namespace GameLogic
{
    public class GameDataMgr : CSingleton<GameDataMgr>
    {
        public pb2.TableMgr cfg { get; private set; }
        public UserData userData { get; private set; }
        public CLevelData levelData { get; private set; }

        protected override void Init()
        {
            base.Init();
            cfg = new pb2.TableMgr();
            userData = new UserData(SystemInfo.deviceUniqueIdentifier);
        }

        protected override void UnInit()
        {
            base.UnInit();
        }

        public void LoadUserSettings()
        {
            // A missing key defaults to 1, so sound and music start enabled on a fresh install;
            // only a stored value of exactly 1 counts as on.
            _isSoundEnabled = PlayerPrefs.GetInt("SoundEnabled", 1) == 1;
            _isMusicEnabled = PlayerPrefs.GetInt("MusicEnabled", 1) == 1;
            
            LoadLevels();
        }

        private bool _isSoundEnabled = true;
        public bool isSoundEnabled
        {
            get => _isSoundEnabled;
            set
            {
                // Only a real change writes PlayerPrefs and raises the event, so assigning the
                // same value twice notifies listeners once.
                if (_isSoundEnabled != value)
                {
                    _isSoundEnabled = value;
                    
                    PlayerPrefs.SetInt("SoundEnabled", value ? 1 : 0);

                    EventManager.SoundStatusChanged(value);
                }
            }
        }

        private bool _isMusicEnabled = true;
        public bool isMusicEnabled
        {
            get => _isMusicEnabled;
            set
            {
                if (_isMusicEnabled != value)
                {
                    _isMusicEnabled = value;
                    
                    PlayerPrefs.SetInt("MusicEnabled", value ? 1 : 0);
                    
                    EventManager.MusicStatusChanged(value);
                }
            }
        }

        private int m_svrTime = 0;
        private float m_upToLoginSec = 0.0f;
        /// <summary>
        /// Records the server time together with the realtime at that moment; GetCurrentSvrTime
        /// extrapolates from this pair.
        /// </summary>
        public void SetServerTime(int serverTime)
        {
            m_svrTime = serverTime;
            m_upToLoginSec = Time.realtimeSinceStartup;
        }
        
        public int GetCurrentSvrTime()
        {
            // Elapsed realtime is cut to whole seconds: server time 1000 set at 12.7s and read at
            // 15.2s gives 1000 + 2 = 1002. Before SetServerTime both fields are 0, so this returns
            // the seconds since startup.
            int startGame2Now = (int)(Time.realtimeSinceStartup - m_upToLoginSec);
            return m_svrTime + startGame2Now;
        }

        public void LoadLevels()
        {
            ABSystem.game.LoadAsync("Levels", enResType.Text, CLevelData.filename,
                t =>
                {
                    // The byte array is read before ClearAssetTag runs, and the background work
                    // below uses only this captured array.
                    var bytes = t.resTextAsset.bytes;
                    ABSystem.Instance.ClearAssetTag("Levels");
                    CSingleton<BackgroundWorker>.Instance.AddBackgroudOperation(
                        () =>
                        {
                            // Parsing runs as a background operation, and SDK startup is queued on
                            // a timer from inside it, so startup only begins after Read has
                            // returned.
                            levelData = new CLevelData();
                            levelData.Read(bytes);
                            CSingleton<CTimerManager>.Instance.AddTimer(0, 1, _ =>
                            {
                                CSingleton<SdkMgr>.Instance.Startup();
                            });
                        }
                    );
                }, true
            );
        }
    }
}
