/*
 * Singleton that loads the shared game object and audio from asset bundles, owns the game wrapper
 * and the resource registry, and starts levels. InitGame requests the game prefab, and its
 * callback instantiates it, keeps it across scene loads, starts the music and sound loads and
 * hides the light object. InitGameWrapper creates the wrapper and a fresh GameRes, which must
 * exist before anything reads res or game. PlayGame and PlayNextLevel both record the chosen level
 * in curLvData, which GameRes reads while preloading, then enter play through a state change or
 * the loading screen.
 */
using GameCore;
using System.Collections.Generic;
using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// 负责整个游戏逻辑层的管理，实现有别与UI层
    /// </summary>
    public class GameLogicMgr : Singleton<GameLogicMgr>
    {
        /// <summary>
        /// True once the game prefab has been instantiated and level data is present. Both arrive
        /// asynchronously, so this can stay false for a while after InitGame.
        /// </summary>
        public bool isInitOk
        {
            get
            {
                if (goGame == null)
                {
                    return false;
                }
                if (CSingleton<GameDataMgr>.Instance.levelData == null)
                {
                    return false;
                }
                return true;
            }
        }


        public GameWrapper game { get; private set; }
        public GameRes res { get; private set; }

        public CLevelItem curLvData { get; private set; }

        public GameObject goGame { get; private set; }


        public void InitGame()
        {
            ABSystem.game.LoadAsync(AbTag.Global, enResType.Prefab, "assets/bundle/prefabs/_game.prefab", OnGameObjectLoaded);
        }

        void OnGameObjectLoaded(CAsset asset)
        {
            goGame = asset.Instantiate();
            Object.DontDestroyOnLoad(goGame);
            LoadMusic();
            LoadSounds();
            Utility.CustomSetActive(LightController.active.gameObject, false);
        }


        public void Clean()
        {
            // Drops only the wrapper; res and goGame stay, and a later InitGameWrapper replaces
            // res.
            game = null;
        }


        public void LoadMusic()
        {
            // Flat list of pairs: the even index is the track name, the odd index its asset path.
            string[] musicRes = 
            {
                "MainBGM", "assets/bundle/audio/game/music/bgm_map.ogg",
                "Zen Mode", "assets/bundle/audio/music/music_zen_flute.wav",

            };

            // One slot per pair, so 4 strings give 2 items. Each callback writes its own slot, so
            // completion order does not matter, and a slot stays null until its clip loads.
            MusicManager.Instance.musics = new MusicManager.MusicItem[musicRes.Length / 2];
            //  add sound resources
            for (int i = 0; i < musicRes.Length - 1; i += 2)
            {
                var name = musicRes[i];
                var sound = musicRes[i + 1];
                // Per-iteration copies are captured by the lambda. With i = 2 the callback fills
                // slot 1 under the name "Zen Mode".
                var idx = i / 2;

                ABSystem.game.LoadAsync(AbTag.Global, enResType.Audio, sound, asset =>
                {
                    MusicManager.Instance.musics[idx] = new MusicManager.MusicItem()
                    {
                        name = name,
                        sound = asset.resAudioClip,
                    };

                    // Playback of the first name starts only when slot 0 has loaded; another track
                    // finishing first starts nothing.
                    if (idx == 0)
                    {
                        MusicManager.Instance.Play(musicRes[0]);
                    }
                });
            }
        }

        public void LoadSounds()
        {
            // Explicit cast: throws InvalidCastException if SoundManager.Instance is not a
            // GameSoundManager.
            GameSoundManager gameSounds = (GameSoundManager)SoundManager.Instance;

            string[] soundRes =
            {
                "button_click", "assets/bundle/audio/game/sfx/ui_btn.wav",
                "Button Down", "assets/bundle/audio/sounds/base/button_standard.wav",
                "Button Toggle", "assets/bundle/audio/sounds/base/button_toggle.wav",
                "Star Explode", "assets/bundle/audio/game/sfx/sf_bomb.wav",
                "Star Bamboo Convert", "assets/bundle/audio/sounds/base/star_bamboo_convert.wav",
                "Star Collide", "assets/bundle/audio/sounds/base/star_collide.wav",
                "Obstacle Select Point", "assets/bundle/audio/sounds/base/booster_thunderbolt_select.wav",
                "Level Refresh", "assets/bundle/audio/sounds/base/level_refresh.wav",
                "Booster Unlock", "assets/bundle/audio/sounds/base/booster_unlock.wav",
                "Coin Purchase", "assets/bundle/audio/sounds/base/coin_purchase.wav",
            };

            // A new list replaces the old one, and items are appended as loads finish, so their
            // order can differ from soundRes.
            gameSounds.sounds = new List<SoundManager.SoundItem>();
            for (int i = 0; i < soundRes.Length - 1; i += 2)
            {
                var name = soundRes[i];
                var sound = soundRes[i + 1];
                var idx = i / 2;

                ABSystem.game.LoadAsync(AbTag.Global, enResType.Audio, sound, asset =>
                {
                    var item = new SoundManager.SoundItem()
                    {
                        name = name,
                        sound = asset.resAudioClip,
                    };
                    gameSounds.sounds.Add(item);
                });
            }

            string[] slashSoundRes =
            {
                "slash_short_1",
                "slash_short_2",
                "slash_mid_1",
                "slash_mid_2",
                "slash_long_1",
                "slash_long_2",
            };
            string dir = "assets/bundle/audio/sounds/slash/";
            // Slots follow the array order. For i = 2 the path is dir + "slash_mid_1" + ".wav",
            // and the clip lands in slot 2.
            gameSounds.slashSounds = new AudioClip[slashSoundRes.Length];
            for (int i = 0; i < slashSoundRes.Length; i++)
            {
                var name = slashSoundRes[i];
                var assetName = StrEx.Concat(dir, name, ".wav");
                var idx = i;
                ABSystem.game.LoadAsync(AbTag.Global, enResType.Audio, assetName, asset =>
                {
                    gameSounds.slashSounds[idx] = asset.resAudioClip;
                });
            }

            var noazip = new string[]
            {
                "slash_wrong",
                "slash_miss",
                "iron_collide",
                "electricity_v2",
                "stage_change_swoosh",
            };

            // Each clip goes to its own field on the sound manager, which stays unset until its
            // load completes.
            ABSystem.game.LoadAsync(AbTag.Global, enResType.Audio, "assets/bundle/audio/sounds/game/slash_wrong.wav", asset =>
            {
                gameSounds.slashWrong = asset.resAudioClip;
            });

            ABSystem.game.LoadAsync(AbTag.Global, enResType.Audio, "assets/bundle/audio/sounds/game/slash_miss.wav", asset =>
            {
                gameSounds.slashMiss = asset.resAudioClip;
            });

            ABSystem.game.LoadAsync(AbTag.Global, enResType.Audio, "assets/bundle/audio/sounds/game/iron_collide.wav", asset =>
            {
                gameSounds.ironCollide = asset.resAudioClip;
            });

            ABSystem.game.LoadAsync(AbTag.Global, enResType.Audio, "assets/bundle/audio/sounds/game/electricity_v2.wav", asset =>
            {
                gameSounds.podElectricity = asset.resAudioClip;
            });

            ABSystem.game.LoadAsync(AbTag.Global, enResType.Audio, "assets/bundle/audio/sounds/game/stage_change_swoosh.wav", asset =>
            {
                gameSounds.stageClearSwoosh = asset.resAudioClip;
            });
        }

        public void InitGameWrapper()
        {
            game = new GameWrapper();
            game.Init();

            res = new GameRes();
        }

        /// <summary>
        /// 主界面调用
        /// </summary>
        /// <param name="levelData"></param>
        internal void PlayGame(CLevelItem levelData)
        {
            curLvData = levelData;
            var stateMgr = Singleton<GameStateMgr>.Instance;
            // The level is stored before the state switch, so anything reading curLvData after it
            // sees the new level.
            stateMgr.GotoState(GameState.StateName);
        }

        /// <summary>
        /// 游戏内调用
        /// </summary>
        internal void PlayNextLevel(CLevelItem levelData)
        {
            curLvData = levelData;
            // Opens the loading screen. Once it is open, the map is closed, then the completion
            // handler that initialises the level and calls StartGame is registered, and only then
            // is Load started.
            UIMgr.Open<GameLoaderCtrl>(UUID.GameLoading, _ =>
            {
                UIMgr.Close(UUID.Map);
                var canvasLoader = UIMgr.Get<GameLoaderCtrl>(UUID.GameLoading);
                canvasLoader.OnComplete(() =>
                {
                    // game is read through the singleton at completion time, so Clean must not
                    // have cleared it by then.
                    Singleton<GameLogicMgr>.Instance.game.InitGame(levelData, Singleton<GameLogicMgr>.Instance.game.StartGame);
                });
                canvasLoader.Load();
            });
        }
    }
}
