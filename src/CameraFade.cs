/*
 * Fades a UI image's alpha with DOTween. FadeTo tweens from the current alpha to a given one,
 * while FadeFrom snaps the alpha to a given value and tweens it back to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CameraFade : MonoBehaviour {

	public Image fadeMask;
	
	private Color defaultColor;

	private void Awake()
	{
		defaultColor = Color.white;
		defaultColor.a = 0f;
	}

	public void FadeTo(float amount, float duration)
	{
		fadeMask.DOFade(amount, duration);
	}

	public void FadeFrom(float amount, float duration)
	{
		// Color is a struct, so it is copied, edited and assigned back.
		var c = fadeMask.color;
		c.a = amount;
		fadeMask.color = c;

		fadeMask.DOFade(0f, duration);
	}
	[ContextMenu("Test")]
	private void Test()
	{
		FadeFrom(0.6f, 1f);
	}
}
