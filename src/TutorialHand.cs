/*
 * Drives a tutorial hand graphic that demonstrates a slash stroke, a tap or a point. A slash
 * converts two world points to UI anchor positions and rotates the hand along the stroke. It then
 * loops a DOTween sequence that slides the hand, while a Vectrosity line in world space stretches
 * behind it and is faded with HOTween. Only one animation runs at a time: each Start method
 * returns early while isPlaying is set, and Stop clears it. Destroy removes the hand object, the
 * event handlers, the sequence and the line.
 */
using DG.Tweening;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using miraTo;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class TutorialHand
{
	private enum HandAnimType
	{
		None,
		Slash,
		Tap,
		Point
	}

	public GameObject gameObject;

	public RectTransform trans;

	public Image imgHand;

	private Vector3[] dashlinePoints;

	private Vector3 slashWorldPoint1;

	private Vector3 slashWorldPoint2;

	private Vector3 slashUIPoint1;

	private Vector3 slashUIPoint2;

	private HandAnimType animType;

	private bool isPlaying;

	private VectorLine dashline;

	private DG.Tweening.Sequence slashSequence;

	/// <summary>
	/// Pause handles both game pause and the popup layer showing, and Resume handles both of their
	/// opposites. UnregisterEvents removes the same four pairs, because a new delegate over the
	/// same instance method compares equal when it is removed.
	/// </summary>
	public TutorialHand( GameObject go)
	{
		this.gameObject = go;
		this.trans = (go.transform as RectTransform);
		this.imgHand = this.gameObject.GetComponentInChildren<Image>();
		EventManager.OnGamePause += new Action(this.Pause);
		EventManager.OnGameResume += new Action(this.Resume);
		EventManager.OnPopupLayerVisible += new Action(this.Pause);
		EventManager.OnPopupLayerInvisible += new Action(this.Resume);
	}

	private void UnregisterEvents()
	{
		EventManager.OnGamePause -= new Action(this.Pause);
		EventManager.OnGameResume -= new Action(this.Resume);
		EventManager.OnPopupLayerVisible -= new Action(this.Pause);
		EventManager.OnPopupLayerInvisible -= new Action(this.Resume);
	}

	public void StartSlashAnimation( Vector2 startPoint,  Vector2 endPoint)
	{
		if (this.isPlaying)
		{
			return;
		}
		this.animType = HandAnimType.Slash;
		this.isPlaying = true;
		// This is a half-unit offset pointing from the end toward the start, and it lengthens the
		// stroke at both ends. For example, start (0,0) and end (2,0) give lhs (-0.5,0), so the
		// points become (-0.5,0) and (2.5,0).
		Vector2 lhs = (startPoint - endPoint).normalized * 0.5f;
		this.slashWorldPoint1 = startPoint + lhs;
		this.slashWorldPoint2 = endPoint - lhs;
		GameLogic.UIController gameUIController = GameLogic.UIMgr.Get(GameLogic.UUID.Game);
		this.slashUIPoint1 = gameUIController.World2Anchor( this.slashWorldPoint1, null);
		this.slashUIPoint2 = gameUIController.World2Anchor( this.slashWorldPoint2, null);
		// The angle is taken from the end-to-start vector, so adding 180 degrees turns the hand
		// toward the direction of travel.
		float num = iMath.Angle2D(1f, 0f, this.slashWorldPoint1.x - this.slashWorldPoint2.x, this.slashWorldPoint1.y - this.slashWorldPoint2.y);
		this.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, num + 180f);
		// Both points start at the stroke start, so the line has zero length until
		// OnSlashSlideUpdate moves point 1 after the hand.
		this.dashlinePoints = new Vector3[2];
		this.dashlinePoints[0] = this.slashWorldPoint1;
		this.dashlinePoints[1] = this.slashWorldPoint1;
		Material material = GameLogic.Singleton<GameLogic.GameLogicMgr>.Instance.res.GetMaterial("DashLine");
		// A copy of the material is used so that fading its color leaves the shared DashLine
		// resource untouched.
		this.dashline = new VectorLine("Tutorial_Dashline", this.dashlinePoints, new Material(material), Config.dashlineThickness, LineType.Continuous);
		this.dashline.textureScale = 1f;
		this.StartSlashAnim();
	}

	public void StartTapAnimation( Vector2 point, float angle = 0f)
	{
		if (this.isPlaying)
		{
			return;
		}
		this.animType = HandAnimType.Tap;
		this.isPlaying = true;
		this.StartTapAnim( point, angle);
	}

	public void StartPointAnimation( Vector2 point, float angle = 0f)
	{
		if (this.isPlaying)
		{
			return;
		}
		this.animType = HandAnimType.Point;
		this.isPlaying = true;
		this.StartPointAnim( point, angle);
	}

	/// <summary>
	/// Only a slash has extra state to tear down. Its line fades for 0.2 s and is then destroyed,
	/// while a tap or point only clears the flag.
	/// </summary>
	public void Stop( bool destroy = false)
	{
		if (this.isPlaying)
		{
			if (this.animType == HandAnimType.Slash)
			{
				this.KillSlashSequence();
				this.FadeOutDashline(0.2f, new TweenDelegate.TweenCallback(this.DestroyDashline));
				this.isPlaying = false;
			}
			else if (this.animType == HandAnimType.Tap)
			{
				this.isPlaying = false;
			}
			else if (this.animType == HandAnimType.Point)
			{
				this.isPlaying = false;
			}
		}
	}

	/// <summary>
	/// The game object is destroyed first, so the hand vanishes even if the slash cleanup that
	/// follows finds nothing to release.
	/// </summary>
	public void Destroy()
	{
		UnityEngine.Object.Destroy(this.gameObject);
		this.UnregisterEvents();
		this.KillSlashSequence();
		this.DestroyDashline();
	}

	private void KillSlashSequence()
	{
		if (this.slashSequence != null)
		{
			this.slashSequence.Kill();
			this.slashSequence = null;
		}
	}

	private void Pause()
	{
	}

	private void Resume()
	{
	}

	private void StartSlashAnim()
	{
		this.trans.anchoredPosition = this.slashUIPoint1;
		Vector3.Distance(this.slashUIPoint1, this.slashUIPoint2);
		// One slide from start to end takes 2 seconds.
		float time = 2f;
		DG.Tweening.Sequence s = DOTween.Sequence();
		// OnStart makes the line opaque again, OnUpdate stretches it, and OnComplete starts its
		// fade. The hand image then fades out over 0.5 s.
		DG.Tweening.Tweener t1 = this.trans.DOAnchorPos( this.slashUIPoint2, time, false).OnStart(new TweenCallback(this.OnSlashSlideStart)).OnUpdate(new TweenCallback(this.OnSlashSlideUpdate)).OnComplete(new TweenCallback(this.OnSlashSlideAnimDidFinish)).SetEase(Ease.InOutSine);
		s.Append(t1);
		DG.Tweening.Tweener t2 = this.imgHand.DOFade(0f, 0.5f).OnComplete(new TweenCallback(this.OnSlashSlideStart));
		s.Append(t2);
		// The sequence loops forever, and auto-kill is off, so it stays alive until
		// KillSlashSequence kills it.
		s.SetLoops(-1, DG.Tweening.LoopType.Restart).SetAutoKill(autoKillOnCompletion: false).Play();
		this.slashSequence = s;
	}

	private void OnSlashSlideStart()
	{
		if (this.dashline != null && this.dashline.material != null)
		{
			this.dashline.material.color = Color.white;
		}
	}

	private void OnSlashSlideUpdate()
	{
		GameLogic.UIController gameUIController = GameLogic.UIMgr.Get(GameLogic.UUID.Game);
		// The hand's current UI position is mapped to world space and becomes the line's moving
		// end, and the line is then redrawn.
		this.dashlinePoints[1] = gameUIController.UI2World((Vector2)trans.position, null, 0f);
		if (this.dashline != null)
		{
			this.dashline.Draw3D();
			return;
		}
		UnityEngine.Debug.Log("!!! ERRRR");
	}

	private void OnSlashSlideAnimDidFinish()
	{
		if (this.dashline != null)
		{
			this.FadeOutDashline(0.4f, null);
		}
	}

	/// <summary>
	/// The line material's color is tweened to transparent white under the Config.tweenIdGame id,
	/// and the completion callback is attached only when one is given.
	/// </summary>
	private void FadeOutDashline(float time, TweenDelegate.TweenCallback OnCompleteFuncName = null)
	{
		TweenParms tweenParms = new TweenParms();
		tweenParms.IntId(Config.tweenIdGame);
		tweenParms.Prop("color", new Color(1f, 1f, 1f, 0f));
		if (OnCompleteFuncName != null)
		{
			tweenParms.OnComplete(OnCompleteFuncName);
		}
		HOTween.To(this.dashline.material, time, tweenParms);
	}

	private void DestroyDashline()
	{
		if (this.dashline != null)
		{
			UnityEngine.Object.Destroy(this.dashline.vectorObject);
			this.dashline = null;
		}
	}

	/// <summary>
	/// A zero angle leaves the current rotation as it is, so a rotation set by an earlier slash
	/// carries over.
	/// </summary>
	private void StartTapAnim( Vector2 point, float angle)
	{
		this.gameObject.transform.position = point;
		if (angle != 0f)
		{
			this.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		}
	}

	private void StartPointAnim( Vector2 point, float angle)
	{
		this.gameObject.transform.position = point;
		if (angle != 0f)
		{
			this.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		}
	}
}
