/*
 * Plays a repeating pulse on a sprite. After a delay, each cycle of totalTime fades alpha from 0
 * up to startAlpha during the appear share of the cycle and then toward endAlpha. Across the whole
 * cycle the scale moves from startScale to endScale, and the sprite can also spin. Colour goes
 * either to the material colour or to the _TintColor property for additive sprites. Stop lets the
 * current cycle finish unless asked to hide the sprite immediately.
 */
using UnityEngine;

public class InnerRingAnimation : MonoBehaviour 
{
	[Header("Timming")]
	public float delay;																			// 延迟
	public float appearTime = 0.375f;															// 出现时间
	public float totalTime = 0.75f;																// 总时间
	
	[Header("Alpha")]
	public float startAlpha = 1f;																// 初始透明度 
	public float endAlpha;																		// 结束透明度
	
	[Header("Scale")]
	public float startScale = 1f;																// 初始大小
	public float endScale;																		// 结束大小
	
	[Header("Rotaion")]
	public float rotateSpeed;																	// 旋转速度
	
	[Header("Settings")]
	public bool useAdditeSprite;																// 是否使用叠加材质
	public bool autoPlay;																		// 是否自动播放
	
	Material material;																			// 材质球
	Color color;																				// 颜色
	bool isPlaying;																				// 是否播放
	bool willStop;																				// 是否停止播放
	/// <summary>
	/// Fraction of a cycle taken by the appear phase, from Start.
	/// </summary>
	float srt;
	float time;
	float rotation;
	
	void Awake ()
	{
		// Renderer.material gives this renderer its own material instance, so colour changes
		// affect only this sprite.
		material = GetComponent<SpriteRenderer>().material;										// 材质球
		if (!useAdditeSprite) {
			color = material.color;																// 颜色
			color.a = 0f;																		// 透明度
			material.color = color;																// 材质颜色
		}
		else {
			color = material.GetColor("_TintColor");											// 自定义颜色
			color.a = 0f;																		// 透明度
			material.SetColor("_TintColor", color);												// 材质颜色
		}
		transform.localScale = new Vector3(startScale, startScale, 1f);							// 初始化大小
	}
	
	void Start ()
	{
		// With the defaults, 0.375 / 0.75 gives 0.5. appearTime must be positive and below
		// totalTime, or the alpha lerps divide by zero. The value is computed once, so later
		// changes to these fields are not picked up.
		srt = appearTime / totalTime;															// 计算时间
		if (autoPlay) {
			Play();																				// 自动状态, 直接开始
		}
	}
	
	void Update ()
	{
		if (isPlaying) {
			float dt = Time.deltaTime;
			time += dt;																			// 计算时间
			if (time >= delay) {																// 超过延迟时间
				// With delay 0 and totalTime 0.75, time 0.3 gives t 0.4, and alpha is Lerp(0, 1,
				// 0.8) = 0.8. Time 0.6 gives t 0.8, and alpha is Lerp(1, 0, 0.6) = 0.4.
				float t = (time - delay) / totalTime;
				if (t > 1f) {																	// 如果大于1
					t = 1f;
				}
				if (t < srt) {																	// 出现阶段
					color.a = Mathf.Lerp(0f, startAlpha, t / srt);
				} 
				else {
					color.a = Mathf.Lerp(startAlpha, endAlpha, (t - srt) / (1f - srt));
				}
				if (useAdditeSprite) {															// 精灵透明度改动      
					material.SetColor("_TintColor", color);
				}
				else {
					material.color = color;														// 设置颜色
				}
				float scale = Mathf.Lerp(startScale, endScale, t);								// 变换大小
				transform.localScale = new Vector3(scale, scale, 1f);
				// Only positive speeds rotate, and the angle keeps adding up across cycles.
				if (rotateSpeed > 0f) {															// 如果启用旋转速度
					rotation += rotateSpeed * dt;
					transform.localRotation = Quaternion.Euler(0f, 0f, rotation);				// 旋转
				}
				// Setting time back to delay starts the next cycle without waiting through the
				// delay again; a pending stop ends here, with alpha left at endAlpha.
				if (t == 1f) {									// 值为1时
					time = delay;
					if (willStop) {
						willStop = false;
						isPlaying = false;
					}
				}
			}
		}
	}
	
	public void Play ()
	{
		// A Play call while already playing is ignored and does not cancel a pending stop.
		if (!isPlaying) {										// 状态非播放
			isPlaying = true;									// 开始播放
			willStop = false; 									// 停止标记非开启
			time = 0f;											// 计时
		}
	}
	
	public void Stop (bool immediately = false)
	{
		if (isPlaying) {										// 播放中时
			willStop = true;									// 停止播放
			// Immediate stop only hides the sprite; scale and rotation stay as they are.
			if (immediately) {									// 如果立刻消失
				isPlaying = false;								// 非播放
				color.a = 0f;									// 透明度变0
				if (useAdditeSprite) {							// 使用自定义精灵
					material.SetColor("_TintColor", color);		// 直接消除
				}
				else {
					material.color = color;
				}
			}
		}
	}
}
