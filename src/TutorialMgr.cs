/*
 * Runs first-time tutorials one at a time from a queue, advanced by a per-frame update hook. Game
 * events build the tutorials: OnGameReady picks one by level ID, and each thrown bonus may queue
 * the bonus tutorial. NextTutorial starts the queue head only when nothing is running, its
 * SuitableCondition holds and the tutorial UI form exists. The running tutorial is then updated
 * every frame until its OnUpdate returns false, after which OnExit runs. Each builder checks a
 * PlayerPrefs key first and writes it on completion, so each tutorial is shown once. Leaving the
 * game empties the queue and aborts the running tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using GameLogic;
using GameCore;
using GameCore.UGUI;
using HedgehogTeam.EasyTouch;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class TutorialMgr : CSingleton<TutorialMgr>
{
    /// <summary>
    /// Pending tutorials in creation order; only the head is ever tested for starting.
    /// </summary>
    private Queue<TutorialData> tutorials = new Queue<TutorialData>();
    /// <summary>
    /// The running tutorial, or null; while it is set, nothing else is dequeued.
    /// </summary>
    private TutorialData curTutorial;
    /// <summary>
    /// Stops the bonus tutorial from being queued again by later throws in the same game, because
    /// the tween that enqueues it takes a second to finish. It is cleared only on game exit.
    /// </summary>
    private bool bonusTutorialQueued;

    protected override void Init()
    {
        base.Init();
        CreateTutorial();

        EventManager.OnGameExit += OnGameExit;
        EventManager.OnGameReset += Reset;
        EasyTouch.On_TouchUp += OnTouchUp;
        EasyTouch.On_TouchDown += OnTouchDown;
        EventManager.OnGameReady += OnGameReady;
        EventManager.OnBonusThrowed += OnBonusThrowed;

        // Every tutorial step is advanced from this per-frame callback.
        HotfixMgr.Instance.onUpdate += OnUpdate;
    }

    protected override void UnInit()
    {
        base.UnInit();
        UnregisterEvents();
    }

    /// <summary>
    /// Removes the same seven subscriptions that Init adds, so the disposed manager stops receiving
    /// game, touch and update events.
    /// </summary>
    private void UnregisterEvents()
    {
        EventManager.OnGameExit -= OnGameExit;
        EventManager.OnGameReady -= OnGameReady;
        EventManager.OnGameReset -= Reset;
        EasyTouch.On_TouchUp -= OnTouchUp;
        EasyTouch.On_TouchDown -= OnTouchDown;
        HotfixMgr.Instance.onUpdate -= OnUpdate;
        EventManager.OnBonusThrowed -= OnBonusThrowed;
    }

    private void OnUpdate()
    {
        // Starting before updating means a newly dequeued tutorial gets its first OnUpdate in the
        // same frame.
        NextTutorial();

        if (curTutorial == null)
        {
            return;
        }

        // A false return means the tutorial is finished. OnExit runs before the field is cleared,
        // so the next frame's NextTutorial can dequeue another.
        if (curTutorial.OnUpdate() == false)
        {
            curTutorial.OnExit();
            curTutorial = null;
        }
    }

    void NextTutorial()
    {
        if (curTutorial != null || tutorials.Count == 0)
        {
            return;
        }
        // A head whose condition fails blocks the whole queue; it is retested every frame, not
        // skipped, and it also stays queued while the form is still loading.
        if (tutorials.Peek().SuitableCondition())
        {
            // The tutorial UI is loaded and opened before OnEnter, and the form loads
            // asynchronously, so the tutorial waits until the first action's Call targets exist.
            UIMgr.Load(UUID.Tutorial);
            UIMgr.Open(UUID.Tutorial);
            if (UIMgr.Get(UUID.Tutorial).GetView().uiform == null) return;
            curTutorial = tutorials.Dequeue();
            curTutorial.OnEnter();
        }
    }

    void OnGameReady()
    {
        // Levels 1, 4, 13 and 27 each queue their own tutorial here; any other level queues none.
        if (GameController.active.levelData.levelID == 1)
        {
            CreateTutorial_Slash();
        }
        if (GameController.active.levelData.levelID == 4)
        {
            CreateTutorial_SliceStar();
        }
        if(GameController.active.levelData.levelID == 13)
        {
            CreateTutorial_SliceStar2();
        }
        if(GameController.active.levelData.levelID == 27)
        {
            CreateTutorial_PowerSlash();
        }
    }

    void Reset()
    {

    }

    void OnTouchUp(Gesture gesture)
    {
    }

    void OnTouchDown(Gesture gesture)
    {
    }

    /// <summary>
    /// Every thrown bonus tries to queue a tutorial; CreateTutorial_Bonus itself filters by level,
    /// by the shown-once key and by one already queued.
    /// </summary>
    void OnBonusThrowed(Bonus bonus)
    {
        CreateTutorial_Bonus(bonus);
    }

    void OnGameExit()
    {
        tutorials.Clear();
        bonusTutorialQueued = false;
        // Kills the gameSpeed tween tagged with this manager in CreateTutorial_Bonus, so its
        // completion cannot enqueue a tutorial after exit.
        DOTween.Kill(this);
        if (curTutorial == null)
        {
            return;
        }
        // The running tutorial is ended through Abort and dropped; the queue was already emptied
        // above.
        curTutorial.Abort();
        curTutorial = null;
    }

    /// <summary>
    /// With no tutorial running, every slice is accepted; otherwise the running tutorial decides,
    /// for example whether the cut matches a guided line.
    /// </summary>
    public bool IsCorrectSlice(miraTo.IntersectionPoint p1, miraTo.IntersectionPoint p2)
    {
        if (curTutorial == null)
        {
            return true;
        }
        return curTutorial.IsCorrectSlice(p1, p2);
    }

    public bool isTutorialEnabled
    {
        get
        {
            // True only while a tutorial runs and has an action in progress; between tutorials it
            // is false.
            return (curTutorial != null && curTutorial.curAction != null);
        }
    }

    void CreateTutorial() 
    {

    }

    #region 各种教程
    #region 切割
    void CreateTutorial_Slash()
    {
        string key = "Tutorial_Slash";
        // The key is written only in OnComplete, so a tutorial left unfinished is built again the
        // next time level 1 becomes ready.
        if (PlayerPrefs.HasKey(key)) return;

        UIController tutorialCtrl = UIMgr.Get (UUID.Tutorial);
        TutorialData data = new TutorialData ();
		tutorials.Enqueue (data);

        // The first step shows a dialog over a fading mask and completes on a mask click.
        // data.curAction is read when the click happens, so it refers to the action running at
        // that moment.
        data.actions.Enqueue(new TutorialDoAction(
			() => {
                tutorialCtrl.Call("FadeMask_FadeIn");
                tutorialCtrl.Call("ShowDialog_Begin", Singleton<TextManager>.Instance.GetText("10041"), new Vector2(-247, -360), new Vector2(0, -75), new Vector2(630, 220));
                tutorialCtrl.Call("OnMaskClick", new System.Action(()=>{
                    data.curAction.isCompleted = true;
                }));
			},
			() => {
                // Leaving the first step loads the red guide-line asset, then hides the dialog and
                // the mask.
                data.LoadAsset ("assets/bundle/prefabs/toturial/Tutorial_Line_Red.prefab");
                tutorialCtrl.Call("ShowDialog_End");
                tutorialCtrl.Call("FadeMask_FadeOut");
			},
            null
		));
        // Two guided slashes follow, each completing on any shape slice; endpoints are world
        // positions, matched within 1 unit on each axis.
        data.actions.Enqueue(new TutorialSlashAction(new Vector2(-1.5f, -3f), new Vector2(1.5f, -2.25f), 1f));
		data.actions.Enqueue(new TutorialSlashAction(new Vector2(-1.5f, 2.25f), new Vector2(1.5f, 3f), 1f));
		// A one-second pause comes next, then a final dialog pointing at the slice bar that closes
		// on a mask click.
		data.actions.Enqueue(new TutorialWaitAction(1));
		data.actions.Enqueue(new TutorialDoAction(
			() => {
				tutorialCtrl.Call("Point_SliceBar_Begin");
				tutorialCtrl.Call("TouchMask_FadeIn");
                tutorialCtrl.Call("ShowDialog_Begin", Singleton<TextManager>.Instance.GetText("10042"), new Vector2(-240, 135), new Vector2(0, 390), new Vector2(630, 150));
                tutorialCtrl.Call("OnMaskClick", new System.Action(()=>{
                    data.curAction.isCompleted = true;
                }));
            },
			() => {
				tutorialCtrl.Call("TouchMask_FadeOut");
                tutorialCtrl.Call("ShowDialog_End");
			}			
		));
        // Runs once the whole tutorial completes and marks it as shown.
        data.OnComplete(()=>{
            PlayerPrefs.SetInt(key, 1);
        });
    }
    #endregion

    #region 砍星星
    void CreateTutorial_SliceStar()
    {
        string key = "Tutorial_Slash_SliceStar";
        if (PlayerPrefs.HasKey(key))
        {
            return;
        }
		// With no score stars the tutorial is not built; because the key stays unset, it can be
		// offered again on a later start of level 4.
		if (GameController.active.starCtrl.scoreStarNum == 0) {
			return;
		}

        UIController tutorialCtrl = UIMgr.Get (UUID.Tutorial);
        TutorialData data = new TutorialData ();
		tutorials.Enqueue (data);

        data.actions.Enqueue(new TutorialDoAction(
            () => {
                tutorialCtrl.Call("Point_SliceStar_Begin");
                tutorialCtrl.Call("TouchMask_FadeIn");
                tutorialCtrl.Call("ShowDialog_Begin", Singleton<TextManager>.Instance.GetText("10043"), new Vector2(-240, -355), new Vector2(-30, -142), new Vector2(520, 150));
                tutorialCtrl.Call("OnMaskClick", new System.Action(()=>{
                    data.curAction.isCompleted = true;
                }));
            },
            () => {
                tutorialCtrl.Call("TouchMask_FadeOut");
                tutorialCtrl.Call("ShowDialog_End");
            }
        ));
        data.actions.Enqueue(new TutorialSlashAction(new Vector2(0.17f, -4f), new Vector2(2.5f, -2.85f), 1f));
        data.OnComplete(()=>{
            PlayerPrefs.SetInt(key, 1);
        });
    }

    void CreateTutorial_SliceStar2()
    {
        string key = "Tutorial_Slash_SliceStar2";
        if (PlayerPrefs.HasKey(key))
        {
            return;
        }
        
        Star targetStar = null;
        // The first star of type TimeScale, Shield or Bomb decides whether the tutorial is needed;
        // if none exists, nothing is queued or recorded.
        foreach (var star in GameController.active.starCtrl.stars)
        {
            if (star.type == Star.enType.TimeScale || star.type == Star.enType.Shield || star.type == Star.enType.Bomb)
            {
                targetStar = star;
                break;
            }
        }
        if (targetStar == null)
        {
            return;
        }

        UIController tutorialCtrl = UIMgr.Get(UUID.Tutorial);
        TutorialData data = new TutorialData();
        tutorials.Enqueue(data);

        data.actions.Enqueue(new TutorialDoAction(
            () =>
            {
                tutorialCtrl.Call("Point_SliceStar2_Begin");
                tutorialCtrl.Call("TouchMask_FadeIn");
                tutorialCtrl.Call("ShowDialog_Begin", Singleton<TextManager>.Instance.GetText("10044"), new Vector2(-240, -355), new Vector2(-30, -105), new Vector2(630, 200));
                tutorialCtrl.Call("OnMaskClick", new System.Action(() =>
                {
                    data.curAction.isCompleted = true;
                }));
            },
            () =>
            {
                tutorialCtrl.Call("TouchMask_FadeOut");
                tutorialCtrl.Call("ShowDialog_End");
            }
        ));
        // A horizontal guided slash at y = -3.2, from x = -2.5 to 2.5, with a 1-unit tolerance.
        data.actions.Enqueue(new TutorialSlashAction(new Vector2(-2.5f, -3.2f), new Vector2(2.5f, -3.2f), 1f));
        data.OnComplete(() =>
        {
            PlayerPrefs.SetInt(key, 1);
        });
    }
    #endregion

    #region 触摸奖励
    void CreateTutorial_Bonus(Bonus bonus)
    {
        // Only level 13 teaches touching a bonus. The flag is set before any further work, so
        // later throws in the same game return early.
        if(GameController.active.levelData.levelID != 13)
        {
            return;
        }
        string key = "Tutorial_Bonus";
        if (PlayerPrefs.HasKey(key))
        {
            return;
        }
        if (bonusTutorialQueued)
        {
            return;
        }
        bonusTutorialQueued = true;

        // Becomes true when the step starts; a target click arriving before that is ignored by the
        // handler below.
        bool bRet = false;

        UIController gameCtrl = UIMgr.Get(UUID.Game);
        UIController tutorialCtrl = UIMgr.Get(UUID.Tutorial);

        TutorialData data = new TutorialData();

        // Brings gameSpeed down to 0 over one second on unscaled time (SetUpdate(true)), so the
        // tween does not depend on the game's time scale. Only when it completes is the tutorial
        // queued and its action built. The tween is tagged with this manager so OnGameExit can
        // kill it.
        DOTween.To(() => GameController.active.gameSpeed, f => GameController.active.gameSpeed = f, 0, 1).SetUpdate(true).SetId(this).OnComplete(() =>
        {
            tutorials.Enqueue(data);

            data.actions.Enqueue(new TutorialDoAction(
                () =>
                {
                    bRet = true;

                    tutorialCtrl.Call("OnTargetClick", new System.Action(() =>
                    {
                        if (bRet == false)
                        {
                            return;
                        }
                        // Completing the step restores game speed to 1 and calls Use2 on the bonus
                        // that started this tutorial.
                        data.curAction.isCompleted = true;

                        Singleton<GameLogicMgr>.Instance.game.SetGameSpeed(1f);
                        bonus.Use2();
                    }));

                    tutorialCtrl.Call("Point_Bonus_Begin", bonus.transform.position);
                    tutorialCtrl.Call("TouchMask_FadeIn");
                    tutorialCtrl.Call("ShowDialog_Begin", Singleton<TextManager>.Instance.GetText("10045"), new Vector2(-240, -355), new Vector2(0, -377), new Vector2(350, 120), false);
                },
                () =>
                {
                    tutorialCtrl.Call("TouchMask_FadeOut");
                    tutorialCtrl.Call("ShowDialog_End");
                }
            ));

            data.OnComplete(() =>
            {
                PlayerPrefs.SetInt(key, 1);
            });
        });
    }
    #endregion

    #region 引导道具
    void CreateTutorial_Booster(int type, BoosterType bt, string tips)
    {
        // One key per booster slot index; for example, type 2 gives "Tutorial_Booster_2".
        string key = string.Format("Tutorial_Booster_{0}", type);
        if (PlayerPrefs.HasKey(key))
        {
            return;
        }

        GameCtrl gameCtrl = UIMgr.Get(UUID.Game) as GameCtrl;
        // type indexes the game view's booster buttons, so it must be a valid index into
        // btnBooster.
        CUIButton btn = gameCtrl.view.btnBooster[type];
        
        TutorialData data = new TutorialData();
        
        tutorials.Enqueue(data);
        
        // First the booster button is pointed at with the tips text; then comes a step whose only
        // callback, the third, uses the booster bt and returns true.
        data.actions.Enqueue(new TutorialPointAction("Booster", btn.transform.position, new Vector2(150, 150), false, tips));
        data.actions.Enqueue(new TutorialDoAction(
                null,
                null,
                () =>
                {
                    Singleton<GameLogicMgr>.Instance.game.boosterController.UseBooster(bt, false);
                    return true;
                }
            ));

        data.OnComplete(() =>
        {
            PlayerPrefs.SetInt(key, 1);
        });
    }
    #endregion

    #region 无双斩
    void CreateTutorial_PowerSlash()
    {
        string key = "Tutorial_Booster_PowerSlash";
        if (PlayerPrefs.HasKey(key))
        {
            return;
        }

        UIController tutorialCtrl = UIMgr.Get(UUID.Tutorial);
        TutorialData data = new TutorialData();

        tutorials.Enqueue(data);
        data.actions.Enqueue(new TutorialDoAction(
            () =>
            {
                // The popup callback adds one unit of item 2001 to the player data and completes
                // the step.
                tutorialCtrl.Call("Popup_Get_PowerSlash", new System.Action(() =>
                {
                    CSingleton<PlayerData>.Instance.AddItemNum(2001, 1);
                    data.curAction.isCompleted = true;
                }));
            },
            null,
            null
        ));
        data.actions.Enqueue(new TutorialDoAction(
            () =>
            {
                tutorialCtrl.Call("Point_PowerSlash_Begin");
                tutorialCtrl.Call("TouchMask_FadeIn");
                tutorialCtrl.Call("ShowDialog_Begin", Singleton<TextManager>.Instance.GetText("10046"), new Vector2(-240, -355), new Vector2(-30, -105), new Vector2(630, 200));
                tutorialCtrl.Call("OnTargetClick", new System.Action(() =>
                {
                    // Clicking the pointed target activates the PowerSlash booster and completes
                    // the step; a horizontal guided slash at y = 2, from x = -1.8 to 1.8, is then
                    // required.
                    Singleton<GameLogicMgr>.Instance.game.boosterController.UseBooster(BoosterType.PowerSlash, false);
                    data.curAction.isCompleted = true;
                }));
            },
            () =>
            {
                tutorialCtrl.Call("TouchMask_FadeOut");
                tutorialCtrl.Call("ShowDialog_End");
            }
        ));
        data.actions.Enqueue(new TutorialSlashAction(new Vector2(-1.8f, 2f), new Vector2(1.8f, 2f), 1f));
        data.OnComplete(() =>
        {
            PlayerPrefs.SetInt(key, 1);
        });
    }
    #endregion
    #endregion
}
