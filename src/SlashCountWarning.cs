/*
 * Draws a rectangle line along the edges of the camera view and fades it by warning level. Awake
 * builds the line, zeroes its alpha and hides it. SetWarningType maps each level to a target alpha
 * and a blink period, and SetAlpha tweens _alpha over 0.4 s. When that tween ends, the line is
 * hidden if the alpha is 0; otherwise a looping blink starts that moves _alphaFactor between 1 and
 * 0.6. UpdateAlpha writes _alpha * _alphaFactor to the line material.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
using Vectrosity;

public class SlashCountWarning : MonoBehaviour
{
	public enum WarningTypes
	{
		None,
		Low,
		Mid,
		High
	}

    private WarningTypes type;
    public Material material;

    private VectorLine line;
    private Material lineMaterial;
    private Color lineColor;
    
    private Tweener alphaTweener;

	/// <summary>
	/// HOTween animates this field and _alphaFactor by their names.
	/// </summary>
	[System.NonSerialized]
    public float _alpha = 1f;

	[System.NonSerialized]
    public float _alphaFactor = 1f;

    private float blinkAnimTime = 1f;
    private Tweener blinkTweener;

    //-----------------------------------------------------

    private void Awake()
    {
        line = InitLine();
        // Renderer.material gives this line its own material instance, so alpha changes do not
        // affect other users of the material.
        lineMaterial = line.vectorObject.GetComponent<Renderer>().material;
        lineColor = lineMaterial.color;

        _alpha = 0f;
        UpdateAlpha();
        LineVisible(false);
    }

    //-----------------------------------------------------
    
    private VectorLine InitLine()
    {
        float camSize = GameController.cameraOrthographic.orthographicSize;
        // Half the view width comes from the aspect ratio; for example, 1920 by 1080 with size 5
        // gives about 8.89.
        float cameraX = ((float)Screen.width / Screen.height) * camSize;

        // The first corner is repeated at the end to close the rectangle.
        Vector3[] p = 
        {
            new Vector3(-cameraX, camSize, 0),
            new Vector3(cameraX, camSize, 0),
            new Vector3(cameraX, -camSize, 0),
            new Vector3(-cameraX, -camSize, 0),
            new Vector3(-cameraX, camSize, 0)
        };

        VectorLine.SetCamera(GameController.cameraPerspective);
        var lineInstance = new VectorLine("Line", p, material, Screen.width / 3f, LineType.Continuous, Joins.Weld);

        var go = lineInstance.vectorObject;
        lineInstance.layer = this.gameObject.layer;

        go.transform.parent = this.transform;

		var rend = go.GetComponent<Renderer>();
		rend.sortingLayerName = miraTo.Config.sortingLayerNameBackground;
		rend.sortingOrder = 10;

        lineInstance.Draw3D();

        return lineInstance;
    }
    
	public void SetWarningType(WarningTypes aType, bool withAnimation = true)
	{
		// Setting the same type again does nothing, so running animations are not restarted.
		if (type != aType)
		{
			type = aType;

			switch (aType)
			{
				case WarningTypes.None:
					SetAlpha(0f, withAnimation);
					break;
				
				case WarningTypes.Low:
					SetAlpha(0.5f, withAnimation);
					blinkAnimTime = 1f;
					break;

				// Mid has the same target alpha as Low but blinks faster.
				case WarningTypes.Mid:
					SetAlpha(0.5f, withAnimation);
					blinkAnimTime = 0.6f;
					break;

				case WarningTypes.High:
					SetAlpha(0.75f, withAnimation);
					blinkAnimTime = 0.3f;
					break;
			}
		}
	}

    private void SetAlpha(float alpha, bool withAnimation)
    {
        if (_alpha != alpha)
        {
            // The line is made visible only when rising from zero.
            if (_alpha == 0f && alpha > _alpha)
            {
                LineVisible(true);
            }

			// Rising resets the blink dimming so the new level starts at full strength; falling
			// keeps the current factor.
			if (alpha > _alpha)
			{
				_alphaFactor = 1f;
			}

			// Any blink stops during the alpha change; OnAlphaAnimDidFinish starts it again if the
			// alpha is not 0.
			StopBlink();

			if (alphaTweener != null)
			{
				HOTween.Kill(alphaTweener);
				alphaTweener = null;
			}

			if (withAnimation)
			{
				var tp = new TweenParms();
				tp.Prop("_alpha", alpha);
				if (blinkTweener == null)
				{
					// Pushes each step of the tween to the material.
					tp.OnUpdate(UpdateAlpha);
				}
				tp.OnComplete(OnAlphaAnimDidFinish)
				  .UpdateType(UpdateType.Update);
				
				alphaTweener = HOTween.To(this, 0.4f, tp);
			}
			else
			{
				_alpha = alpha;
				
				OnAlphaAnimDidFinish();
			}
        }
    }

    private void UpdateAlpha()
    {
        lineColor.a = _alpha * _alphaFactor;
        lineMaterial.color = lineColor;
    }

    private void OnAlphaAnimDidFinish()
    {
        alphaTweener = null;
        
        if (_alpha == 0f)
        {
            LineVisible(false);
        }
        else
        {
            StartBlink(blinkAnimTime);
        }
    }

    //-----------------------------------------------------

    private void StartBlink(float time)
    {
		if (blinkTweener == null)
		{
			// After 0.25 s, the factor swings from 1 to 0.6 and back forever; at alpha 0.75 the
			// material alpha moves between 0.75 and 0.45.
			blinkTweener =
				HOTween.To(this,
						   time,
						   new TweenParms()
							   .Delay(0.25f)
							   .Prop("_alphaFactor", 0.6f)
							   .OnUpdate(UpdateAlpha)
							   .Loops(-1, LoopType.Yoyo)
							   .UpdateType(UpdateType.Update));
		}
    }

    private void StopBlink()
    {
        if (blinkTweener != null)
        {
            HOTween.Kill(blinkTweener);
            blinkTweener = null;
        }
    }

    //-----------------------------------------------------

    private void LineVisible(bool visible)
    {
        line.vectorObject.SetActive(visible);
    }

    public void Reset()
    {
        // Acts only when the alpha is non-zero; a line already at zero is left as it is.
        if (_alpha != 0f)
        {
            _alpha = 0f;

			_alphaFactor = 1f;

			type = WarningTypes.None;

            LineVisible(false);

            if (alphaTweener != null)
            {
                HOTween.Kill(alphaTweener);
                alphaTweener = null;
            }

            if (blinkTweener != null)
            {
                HOTween.Kill(blinkTweener);
                blinkTweener = null;
            }
        }
    }
}
