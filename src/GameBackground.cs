/*
 * Moves, tilts and shakes a background object whose first child holds the visible content, and
 * darkens or restores that child's material colour with HOTween. Init records the base position in
 * pos, and Pan later changes only its x. Shake adds a Shake component the first time it is needed
 * and reuses it after that. Both fades set fading, and the tween's completion clears it. Reset
 * snaps the colour back to white only while a fade is still marked as running.
 */
using UnityEngine;
using Holoville.HOTween;
using miraTo;

public class GameBackground : MonoBehaviour 
{
	const float MAX_PAN_POSITION = 0.2f;														// 最大平移距离
	
	Vector3 pos;																				// 当前坐标
	Transform content;																			// 内容块
	Renderer contentRenderer;																	// 渲染器
	bool fading;
	Shake _shake;

	void Awake()
	{
		content = transform.GetChild(0);														// 内容块
		contentRenderer = content.GetComponent<Renderer>();										// 渲染器

		int width = UnityEngine.Screen.width;													// 屏幕大小
		int height = UnityEngine.Screen.height;
		// Integer division truncates the ratio: 1080/1920 gives 0, 1920/1080 gives 1 and 2400/1080
		// gives 2. Only screens whose height is at least the width but under twice the width get
		// doubled.
		int screenRatio = height / width;

		if (screenRatio == 1) {
			transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
		}
	}

	/// <summary>
	/// 通过  相机移动场景坐标点来控制背景图片的平移距离，使得  $$$ 前景移动的速度比背景近 $$$
	/// </summary>
	/// <param name="position">相机对应的真实坐标</param>
	public void Init (Vector3 position)
	{
		transform.position = position;															// 初始化坐标为场景坐标
		pos = position;
	}
	
	// 左右平移
	public void Pan (float ratio)
	{
		// Pan overwrites only x, so y and z stay as Init set them; ratio 1 gives x = -0.2 and
		// ratio -0.5 gives x = 0.1.
		pos.x = -MAX_PAN_POSITION * ratio;
		transform.position = pos;
	}
	
	// 左右旋转
	public void Rotate (float ratio)
	{
		// Replaces the whole rotation with a yaw, so ratio 1 gives 15 degrees and ratio -1 gives
		// -15 degrees, with no X or Z tilt kept.
		transform.rotation = Quaternion.Euler(0, 15.0f * ratio, 0);
	}
	
	// 震动
	public void Shake (float magnitude, float time, float maxMagnituteTime = 0f, bool useUnscaledTime = false)
	{
		if (_shake == null) {
			_shake = gameObject.AddComponent<Shake>();
		}
		_shake.StartShake(magnitude, time, maxMagnituteTime, useUnscaledTime);
	}
	
	// 震动结束
	void OnShakeAnimComplete()
	{
		// Puts the content child back at its parent's origin.
		content.localPosition = Vector3.zero;
	}
	
	// 渐黑
	void FadeToBlack (float amount, float time, float delay)
	{
		fading = true;
		// The amount is inverted into a grey level, so amount 0.3 tweens the colour toward (0.7,
		// 0.7, 0.7, 1).
		float value = 1.0f - amount;
		HOTween.To(contentRenderer.material, time, new TweenParms()
		           .IntId(Config.tweenIdGame)
		           .Prop("color", new Color(value, value, value, 1.0f))
		           .Delay(delay)
		           .OnComplete(OnFadeDidFinish)
		);
	}
	
	// 渐亮
	void FadeToWhite (float time, float delay)
	{
		fading = true;
		HOTween.To(contentRenderer.material, time, new TweenParms()
		           .IntId(Config.tweenIdGame)
		           .Prop("color", Color.white)
		           .Delay(delay)
		           .OnComplete(OnFadeDidFinish)
		);
	}

	void OnFadeDidFinish ()
	{
		fading = false;
	}
	
	// 重置
	void Reset ()
	{
		// The colour is forced to white only when a fade has not yet reported completion.
		if (fading) {
			contentRenderer.material.color = Color.white;
			fading = false;
		}
		if (_shake != null) {
			_shake.Reset();
		}
	}

	void OnEnable ()
	{
	}

	void OnDisable ()
	{
		UnregisterEvents();
	}

	void OnDestroy ()
	{
		UnregisterEvents();
	}

	void UnregisterEvents()
	{
	}
}
