/*
 * Keeps a keyed registry of the assets a level needs and queues their loading through a
 * ResPreLoader. BeginPreLoad reads the current level from GameLogicMgr and the chapter from the
 * map UI. It then queues prefabs, materials, stars, bonuses, bosses, obstacles, death rings, audio
 * and textures, each through LoadAsset, whose callback files the loaded asset under a string key.
 * The Get methods look that key up and return the typed resource, or null when the key was never
 * queued or has not finished loading. Stars, bonuses, bosses, obstacles and death rings use keys
 * built as a prefix plus the type name, such as "star_Fast".
 */
using GameCore;
using pb2;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameLogic
{
    public class GameRes
    {
        /// <summary>
        /// Static, so the named game sounds are added to SoundManager by the first BeginPreLoad on
        /// any instance and skipped on every later call.
        /// </summary>
        static bool s_audioLoaded;
        public class Key
        {
            public static readonly string A = "";

        }

        /// <summary>
        /// Maps each key to its loaded asset. Entries are never removed here, so keys from an
        /// earlier BeginPreLoad on the same instance remain until overwritten.
        /// </summary>
        private Dictionary<string, CAsset> resMap = new Dictionary<string, CAsset>(128);

        public ResPreLoader preLoader = new ResPreLoader();
        /// <summary>
        /// Passes through to the preloader and pairs with BeginPreLoad.
        /// </summary>
        public void EndPreLoad()
        {
            preLoader.EndPreLoad();
        }




        public void BeginPreLoad()
        {
            // curLvData must be set, through PlayGame or PlayNextLevel, before this runs, because
            // the boss, obstacle and death ring loops below read its lists.
            var curLevel = Singleton<GameLogicMgr>.Instance.curLvData;

            // The preloader is started before anything is queued on it.
            preLoader.BeginPreLoad();

            // Pairs of key and path. "Doom Star Beeping" and "Smoke Star Beeping" point at the
            // same prefab under two keys.
            var prefabs = new string[]
            {
                "uiGame", "assets/bundle/ui/canvas_game.prefab",
                "pfbGame_Bg", StrEx.Concat("assets/bundle/game/prefabs/bg/", "Game_Bg.prefab"),
                "Star Explosion", StrEx.Concat("assets/effects/3d/jizhong_huo.prefab"),
                "Slash Trail 1", StrEx.Concat("assets/effects/3d/huahen.prefab"),
                "Slash Trail 2", StrEx.Concat("assets/effects/3d/huodao.prefab"),
                "SlashFx_1", StrEx.Concat("assets/effects/2d/baodian.prefab"),
                "SlashFx_2", StrEx.Concat("assets/effects/3d/zhixue.prefab"),
                "SlashFx_3", StrEx.Concat("assets/effects/2d/huodao_baodian.prefab"),
                "Star Hit Anim", StrEx.Concat("assets/effects/3d/jizhong_ruiji.prefab"),
                "Iron Hit Anim", StrEx.Concat("assets/effects/3d/zudang_huohua.prefab"),
                "Buddha Bonus Warning", StrEx.Concat("assets/effects/2d/shijianhunsu_mengban.prefab"),
                "Boss_Smoke_FX_2", StrEx.Concat("assets/effects/3d/smoke/prefabs/yanwu.prefab"),
                "Bonus Show Animation", StrEx.Concat("assets/effects/3d/guangquan.prefab"),
                "Bonus Select Animation", StrEx.Concat("assets/effects/3d/guangquan_dianzhong.prefab"),
                "Flamethrower", StrEx.Concat("assets/bundle/game/prefabs/Flamethrower/Laser.prefab"),
                "ElectricPod", StrEx.Concat("assets/bundle/game/prefabs/ElectricPod/ElectricPod.prefab"),
                "Game_Win_Fx_1", StrEx.Concat("assets/effects/2d/caidai.prefab"),
                "Game_Win_Fx_2", StrEx.Concat("assets/effects/2d/caidaibao.prefab"),
                "Doom Star Beeping","assets/effects/3d/jingshi.prefab",
                "Smoke Star Beeping", "assets/effects/3d/jingshi.prefab",
                "xing_qie", "assets/effects/2d/xing_qie.prefab",
                "xing_dianliang", "assets/effects/2d/xing_dianliang.prefab",
                "hudun", "assets/effects/2d/hudun.prefab",
                "fx_energy", "assets/effects/3d/UI_shibai.prefab",
                "fx_shuodao", "assets/z_res/effect/huodao/prefabs/huodao.prefab",
                "fx_dunpai", "assets/z_res/effect/dunpai/prefabs/dunpai.prefab",
                "fx_boss_ghost_xs", "assets/effects/3d/EF_yinsheng_XS.prefab",
                "fx_boss_ghost_cx", "assets/effects/3d/EF_yinsheng_CX.prefab",
                "Ice Block", "assets/bundle/game/prefabs/powerup/IceBlock.prefab",
                "Dragon Breath Wind", "assets/bundle/game/prefabs/powerup/DragonBreathWind.prefab",
                "Thunderbolt Anim", "assets/effects/3d/Thunderbolt.prefab",
                "Obstacle Smoke", "assets/bundle/game/prefabs/obstacle/ObstacleSmoke.prefab",
                "Obstalce Electricity", "assets/bundle/game/prefabs/obstacle/ObstacleElectricity.prefab",
                "Game_Laser", "assets/bundle/game/prefabs/Flamethrower/Game_Laser.prefab"
            };
            // Steps over pairs, reading the key at i and the path at i + 1. The loop stops one
            // short of the end, so a trailing key without a path would be skipped.
            for (int i = 0; i < prefabs.Length - 1; i += 2)
            {
                LoadAsset(enResType.Prefab, prefabs[i], prefabs[i + 1]);
            }

            var matPathPrefix = "assets/bundle/game/materials/";
            var materials = new string[]
            {
                "mat_Game_Bg", "Game_Bg",
                "ShapeWoodBg","ShapeWoodBg",
                "ShapeWood","ShapeWood",
                "ShapeWood_Inside","ShapeWood_Inside",
                "Shape Path", "ShapePath",
                "mat_ShapePathCap", "ShapePathCap",
                "Shape Decal", "ShapeDecal",
                "SpriteDefault", "Sprites-Default",
                "SpriteStencil", "StencilDraw",
                "ShapeWood-Transparent", "ShapeWood-Transparent",
                "ShapeWood_Inside-Transparent", "ShapeWood_Inside-Transparent",
                "DebugLine", "ThickLine",
                "DashLine", "DashLine"
            };
            // Each path is built from the prefix, the second string and ".mat". For example,
            // "Shape Path" is filed from assets/bundle/game/materials/ShapePath.mat.
            for (int i = 0; i < materials.Length; i += 2)
            {
                LoadAsset(enResType.Material, materials[i], matPathPrefix + materials[i + 1] + ".mat");
            }

            //  stars
            LoadStar(Star.enType.Standard, "assets/bundle/game/prefabs/star/Star_Standard.prefab");
            // Keys become "star_" plus the enum name, the same form GetStarPrefab builds.
            LoadStar(Star.enType.Fast, "assets/bundle/game/prefabs/star/Star_Fast.prefab");
            LoadStar(Star.enType.Big, "assets/bundle/game/prefabs/star/Star_Big.prefab");
            LoadStar(Star.enType.Ghost, "assets/bundle/game/prefabs/star/Star_Ghost.prefab");
            LoadStar(Star.enType.Doom, "assets/bundle/game/prefabs/star/Star_Doom.prefab");
            LoadStar(Star.enType.Score, "assets/bundle/game/prefabs/star/Star_Score.prefab");
            LoadStar(Star.enType.TimeScale, "assets/bundle/game/prefabs/star/Star_TimeScale.prefab");
            LoadStar(Star.enType.Bomb, "assets/bundle/game/prefabs/star/Star_Bomb.prefab");
            LoadStar(Star.enType.Shield, "assets/bundle/game/prefabs/star/Star_Shield.prefab");
            // Doom and comet children share the standard star prefab under their own keys; a mother's child
            // needs its MotherChildStar.
            LoadStar(Star.enType.MotherChild, "assets/bundle/game/prefabs/star/Star_MotherChild.prefab");
            LoadStar(Star.enType.DoomChild, "assets/bundle/game/prefabs/star/Star_Standard.prefab");
            LoadStar(Star.enType.CometChild, "assets/bundle/game/prefabs/star/Star_Standard.prefab");

            //  bonus
            LoadBonus(BonusType.Bomb, "assets/bundle/game/prefabs/bonus/bomb.prefab");
            // Bonus prefabs are filed as "bonus_" plus the type. Only these three are queued here,
            // and a type with no entry makes GetBonusPrefab return null.
            LoadBonus(BonusType.Buddha, "assets/bundle/game/prefabs/bonus/buddha.prefab");
            LoadBonus(BonusType.Shield, "assets/bundle/game/prefabs/bonus/Shield.prefab");

            //  boss
            foreach (var boss in curLevel.doomBoss)
            {
                // Each boss list adds "boss_" plus its bossType, with the prefab at
                // boss_<type>.prefab. A type that appears more than once is queued again, and the
                // later result overwrites the same key.
                LoadAsset(enResType.Prefab, string.Concat("boss_", boss.bossType), string.Concat("assets/bundle/game/prefabs/boss/boss_", boss.bossType, ".prefab"));
            }
            foreach (var boss in curLevel.breedBoss)
            {
                LoadAsset(enResType.Prefab, string.Concat("boss_", boss.bossType), string.Concat("assets/bundle/game/prefabs/boss/boss_", boss.bossType, ".prefab"));
            }
            foreach (var boss in curLevel.expandBoss)
            {
                LoadAsset(enResType.Prefab, string.Concat("boss_", boss.bossType), string.Concat("assets/bundle/game/prefabs/boss/boss_", boss.bossType, ".prefab"));
            }
            foreach (var boss in curLevel.accelBoss)
            {
                LoadAsset(enResType.Prefab, string.Concat("boss_", boss.bossType), string.Concat("assets/bundle/game/prefabs/boss/boss_", boss.bossType, ".prefab"));
            }
            foreach (var boss in curLevel.ghostBoss)
            {
                LoadAsset(enResType.Prefab, string.Concat("boss_", boss.bossType), string.Concat("assets/bundle/game/prefabs/boss/boss_", boss.bossType, ".prefab"));
            }
            foreach (var boss in curLevel.smokeBoss)
            {
                LoadAsset(enResType.Prefab, string.Concat("boss_", boss.bossType), string.Concat("assets/bundle/game/prefabs/boss/boss_", boss.bossType, ".prefab"));
            }

            //  obstacle
            LoadAsset(enResType.Prefab, string.Concat("obs_", ObstacleShape.enType.Pushpin), string.Concat("assets/bundle/game/prefabs/obstacle/obs_", ObstacleShape.enType.Pushpin, ".prefab"));
            // The pushpin obstacle is queued for every level, before the level's own obstacle
            // list.
            foreach (var obs in curLevel.obs_normal)
            {
                LoadAsset(enResType.Prefab, string.Concat("obs_", obs.type), string.Concat("assets/bundle/game/prefabs/obstacle/obs_", obs.type, ".prefab"));
            }

            //  deathrings
            foreach (var dr in curLevel.deathRings)
            {
                // The key uses the "dr_" prefix while the file name uses "DeathRing_", so key dr_X
                // maps to DeathRing_X.prefab.
                LoadAsset(enResType.Prefab, string.Concat("dr_", dr.type), string.Concat("assets/bundle/game/prefabs/DeathRing/DeathRing_", dr.type, ".prefab"));
            }

            //  misc
            beakenHeartAsset = preLoader.PreLoad(enResType.Prefab, "assets/effects/2d/xinsui0.prefab");
            // Like the heart effect just above, whose returned handle beakenHeartAsset keeps, this
            // prefab goes straight to the preloader. It is not filed in resMap, so the Get methods
            // cannot find it.
            preLoader.PreLoad(enResType.Prefab, "assets/bundle/ui/canvas_main.prefab");

            //  load sounds
            var audios = new string[]
            {
                "boss_warn", "assets/bundle/audio/sounds/game/star/boss_warn.wav",
                "boss_skill", "assets/bundle/audio/sounds/game/star/boss_skill.wav",
                "fx_shield_use", "assets/bundle/audio/game/sfx/booster_shield_intro.wav",
                "fx_shield_break", "assets/bundle/audio/game/sfx/booster_shield_break.wav",
                "fx_use_shuodao", "assets/bundle/audio/game/sfx/booster_powerslash_intro.wav",
                "fx_mario_big", "assets/bundle/audio/game/sfx/mario_big.wav",
                "fx_sf_starin", "assets/bundle/audio/game/sfx/sf_starin.wav"
            };

            // Audio pairs are filed by key for GetAudio.
            for (int i = 0; i < audios.Length - 1; i += 2)
            {
                var name = audios[i];
                var assatName = audios[i + 1];
                LoadAsset(enResType.Audio, name, assatName);
            }

            // The guard flips before queuing, so a repeated BeginPreLoad never queues these sounds
            // twice.
            if (!s_audioLoaded)
            {
                s_audioLoaded = true;
                //  add sound resources
                var soundRes = new string[]
                {
                    "Game_Win", "assets/bundle/audio/game/sfx/FanfareWin.wav",
                    "Slice_Time", "assets/bundle/audio/game/sfx/item/booster_buddha_rewind_gong.wav",
                    "Buddha Bonus Rewind Gong", "assets/bundle/audio/game/sfx/item/booster_buddha_rewind_gong.wav",
                    "Slice_Bamboo", "assets/bundle/audio/game/sfx/item/star_bamboo_convert.wav",
                    "Slice_Star1", "assets/bundle/audio/game/sfx/star/Orchestra 1st Star.wav",
                    "Slice_Star2", "assets/bundle/audio/game/sfx/star/Orchestra 2nd Star.wav",
                    "Slice_Star3", "assets/bundle/audio/game/sfx/star/Orchestra 3rd Star.wav",
                };

                //  add sound resources
                for (int i = 0; i < soundRes.Length - 1; i += 2)
                {
                    var name = soundRes[i];
                    var sound = soundRes[i + 1];

                    // These clips are not filed in resMap. Each callback appends a named item to
                    // SoundManager.Instance.sounds, in completion order.
                    preLoader.PreLoad(enResType.Audio, sound, asset =>
                    {
                        var item = new SoundManager.SoundItem()
                        {
                            name = name,
                            sound = asset.resAudioClip,
                        };
                        SoundManager.Instance.sounds.Add(item);
                    });
                }
            }

            //  textures
            LoadAsset(enResType.Texture2D, "tex_ShapePathCap", "assets/bundle/game/texture2d/gameplay_shape_on_path_cap.png");
            LoadAsset(enResType.Texture2D, "Shape_Wood_Bg", "assets/bundle/game/texture2d/shape/shape_bg.png");

            //  chapter
            var gameRes = Singleton<GameLogicMgr>.Instance.res;
            // The chapter comes from the map UI's model, so the map controller must be registered
            // with UIMgr when this runs.
            var chapter = UIMgr.Get<MapCtrl>(UUID.Map).model.curSelectChapter;
            gameRes.GetTexture2D("Shape_Wood");
            t_ChapterRes chapterRes = CSingleton<GameDataMgr>.Instance.cfg.GetChapterRes(chapter);
            // Without chapter resources, no background, shape texture or music is queued. Lookups
            // for those keys then return null or whatever an earlier call left in resMap.
            if (chapterRes != null)
            {
                LoadAsset(enResType.Texture2D, "Game_BG", "assets/bundle/sprites/chapter/game/" + chapterRes.Game + ".png");
                LoadAsset(enResType.Texture2D, "Shape_Wood", "assets/bundle/sprites/chapter/shape/" + chapterRes.Shape + ".png");
                // No extension is appended, so chapterRes.bgm must carry its own.
                LoadAsset(enResType.Audio, "Game_BGM", "assets/bundle/audio/game/music/" + chapterRes.bgm);
            }
        }

        public void LoadAsset(enResType type, string name, string assetName)
        {
            // Files by key, not by path. The first load adds the entry and a later load under the
            // same key replaces it, so the last callback to finish wins.
            preLoader.PreLoad(type, assetName, (asset) =>
            {
                if (!resMap.ContainsKey(name))
                {
                    resMap.Add(name, asset);
                }
                else
                    resMap[name] = asset;
            });
        }

        /// <summary>
        /// The key is "star_" plus the enum name, so DoomChild becomes "star_DoomChild".
        /// </summary>
        public void LoadStar(Star.enType type, string assetName, bool cache = false)
        {
            LoadAsset(enResType.Prefab, string.Concat("star_", type), assetName);
        }
        public void LoadBonus(BonusType type, string assetName)
        {
            LoadAsset(enResType.Prefab, string.Concat("bonus_", type), assetName);
        }
        /// <summary>
        /// Like every getter below, returns null when the key is absent, otherwise the matching
        /// typed member of the stored asset.
        /// </summary>
        public Material GetMaterial(string key)
        {
            CAsset asset;
            if (resMap.TryGetValue(key, out asset))
            {
                return asset.resMaterial;
            }
            return null;
        }
        public GameObject GetPrefab(string key)
        {
            CAsset asset;
            if (resMap.TryGetValue(key, out asset))
            {
                return asset.resPrefab;
            }
            return null;
        }

        /// <summary>
        /// Builds the same "star_" key that LoadStar files under.
        /// </summary>
        internal GameObject GetStarPrefab(Star.enType type)
        {
            return GetPrefab(string.Concat("star_", type));
        }
        
        /// <summary>
        /// Uses the same "bonus_" key that LoadBonus files under; BonusController reads prefabs
        /// through it.
        /// </summary>
        internal GameObject GetBonusPrefab(BonusType type)
        {
            return GetPrefab(string.Concat("bonus_", type));
        }

        internal Sprite GetSprite(string key)
        {
            CAsset a;
            if (resMap.TryGetValue(key, out a))
            {
                return a.resSprite;
            }
            return null;
        }

        internal Texture2D GetTexture2D(string key)
        {
            CAsset asset;
            if (resMap.TryGetValue(key, out asset))
            {
                return asset.resTexture2D;
            }
            return null;
        }

        internal AudioClip GetAudio(string key)
        {
            CAsset asset;
            if (resMap.TryGetValue(key, out asset))
            {
                return asset.resAudioClip;
            }
            return null;
        }

        /// <summary>
        /// Handle returned by PreLoad in BeginPreLoad, read directly rather than through resMap.
        /// </summary>
        public CAsset beakenHeartAsset;
        
    }
}
