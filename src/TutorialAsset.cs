/*
 * Fades a group of child sprites in and out with HOTween and tracks a four-state visibility
 * status. Show and Hide each act only from the opposite states, and both go through UpdateAlpha.
 * UpdateAlpha sets each child SpriteRenderer's material alpha, tweened or at once; the last
 * child's completion moves the status to Visible or Invisible. When _assetDuration is positive,
 * Show also starts a timer tween that ends in Hide. On reaching Invisible, a receiver registered
 * through SetCallback is sent a message carrying this asset.
 */
using UnityEngine;
using System;
using Holoville.HOTween;

public class TutorialAsset : MonoBehaviour
{
	/// <summary>
	/// The Will states mark a fade in progress. Show accepts Invisible or WillInvisible, so a
	/// fade-out can be reversed part way, and Hide likewise accepts Visible or WillVisible.
	/// </summary>
	private enum Status
	{
		Invisible,
		Visible,
		WillInvisible,
		WillVisible,
	}

    private Status status = Status.Invisible;
    protected float _assetAnimShowTime = 1;     // Asset 显示时间
    /// <summary>
    /// A value of zero or below turns off the timed auto-hide in Show.
    /// </summary>
    protected float _assetDuration = -1;         // asset 持续时间

    private Tweener tween = null;
    private GameObject receiverObject = null;
    private string receiverAnimDidFinishMethodName = null;

    /// <summary>
    /// HOTween looks this field up by the string "_animTime", so renaming it breaks the auto-hide
    /// timer.
    /// </summary>
    [NonSerialized] public float _animTime = 0;

    protected virtual void Awake()
    {
        // Sets every sprite's alpha to 0 at once without tweening; the last child then calls
        // OnAssetInvisible directly, leaving the status Invisible.
        UpdateAlpha(0, 0, false, true);
    }

    // Methods

    public void Show()
    {
        // A Show while already Visible or WillVisible does nothing, so repeated calls neither
        // restart the fade nor start a second timer.
        if (status == Status.Invisible || status == Status.WillInvisible)
        {
            status = Status.WillVisible;
            UpdateAlpha(1, _assetAnimShowTime);

            // auto hide
            if (_assetDuration > 0)
            {
                // Tweens _animTime toward 1 only as a timer; nothing reads the value, and only its
                // OnComplete matters.
                tween = HOTween.To(this, _assetDuration, new TweenParms().Prop("_animTime", 1f).OnComplete(OnDurationCompleted));
            }
        }
    }

    private void OnDurationCompleted()
    {
        tween = null;
        Hide(_assetAnimShowTime);
    }

    public void Hide(float time = 1f)
    {
        if (status == Status.Visible || status == Status.WillVisible)
        {
            status = Status.WillInvisible;

            // Killing the pending timer stops OnDurationCompleted from firing after this manual
            // hide.
            if (tween != null)
            {
                Holoville.HOTween.HOTween.Kill(tween);
                tween = null;
            }

            UpdateAlpha(0, time);
        }
    }

    protected virtual void UpdateAlpha(float alpha, float time, bool withAnimation = true, bool silence = false)
    {
        Color color = Color.white;

        // Only the last child index settles the status, through its tween's OnComplete or a direct
        // call. With no children no callback runs, and the status stays at its Will value.
        int count = transform.childCount;
        for (int i = 0; i < count; ++i)
        {
            UnityEngine.Object obj = null;

            var render = transform.GetChild(i).GetComponent<SpriteRenderer>();
            if (render != null)
            {
                // Keeps each sprite's current RGB and changes only its alpha; reading .material
                // gives the renderer its own material instance in Unity.
                color = render.material.color;
                color.a = alpha;
                if (withAnimation == true)
                {
                    obj = render.material;
                }
                else
                {
                    render.material.color = color;
                }
            }

            if (obj != null && withAnimation == true)
            {
                TweenParms parms = new TweenParms();
                parms.Prop("color", color);
                if (i == count - 1)
                {
                    if (alpha == 0)
                    {
                        parms.OnComplete(OnAssetInvisible, silence);
                    }
                    else
                    {
                        parms.OnComplete(OnAssetVisible);
                    }
                }
                HOTween.To(obj, time, parms);
            }
            else
            {
                // Reached for a child without a SpriteRenderer or when not animating, so the
                // status is still settled when the last child has no sprite.
                if (i == count - 1)
                {
                    if (alpha == 0)
                    {
                        OnAssetInvisible(silence);
                    }
                    else
                    {
                        OnAssetVisible();
                    }
                }
            }
        }
    }

    public void SetCallback(GameObject receiver, string onAnimDidFinishMethodName)
    {
        receiverObject = receiver;
        receiverAnimDidFinishMethodName = onAnimDidFinishMethodName;
    }

    private void OnAssetVisible()
    {
        status = Status.Visible;
    }

    /// <summary>
    /// HOTween returns the extra OnComplete arguments as an object array; element 0 is the silence
    /// flag passed when the fade-out tween was set up.
    /// </summary>
    private void OnAssetInvisible(TweenEvent e)
    {
        OnAssetInvisible((bool)((object[])e.parms)[0]);
    }

    private void OnAssetInvisible(bool silence)
    {
        status = Status.Invisible;

        if (receiverObject != null && !string.IsNullOrEmpty(receiverAnimDidFinishMethodName))
        {
            // SendMessage passes this asset as the argument, so the receiver can tell which asset
            // finished fading out.
            receiverObject.SendMessage(receiverAnimDidFinishMethodName, this);
        }
    }
}
