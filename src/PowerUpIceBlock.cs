/*
 * Add-on that freezes a star inside an ice block for a set duration, then shatters the ice and
 * releases the star. Init attaches the block to the star, stops the star's inner core, plays
 * pop-in tweens for the ice and a squash for the star, and fades the ice material in. LateUpdate
 * then counts the time and pins the star's depth; in the last four seconds it also steps through
 * crack sprites and jitters the star. When time runs out UnFreeze restores the star, throws
 * physics pieces and smoke, and destroys this block; stage and level end events stop the
 * countdown.
 */
using UnityEngine;
using Holoville.HOTween;
using miraTo;

public class PowerUpIceBlock : StarAddOn
{
	[Header("Linked Objects")]
	public Transform    iceBlock;
    public SpriteRenderer shatter;
    public ParticleSystem smoke;
	
	[Header("Prefabs")]
	public GameObject   explodeSmokePrefab;
	public GameObject[] explodePieces;
	
	[Header("Sprites")]
	public Sprite[]     shatterSprites;
    
    [Header("Sounds")]
    public AudioClip soundFreeze;
    public AudioClip soundCrack;
    public AudioClip soundExplode;
    
	private Transform   starTransform;
	private GameSoundPlayer soundPlayer;
	
    /// <summary>
    /// Length in seconds of the cracking phase at the end of the freeze.
    /// </summary>
    private float       shakeDuration = 4;
    /// <summary>
    /// Divisor for the star's current speed in the second argument to _SetInnerCoreSpeedFactor: a
    /// speed of 4 gives 5.
    /// </summary>
    private float       breakSpeed = 0.8f;
	private float       time;
	private float       duration;

	private Material    iceMaterial;
	private Renderer    iceRenderer;

	private int         shatterSpriteIndex = -1;
	
	private float       starZ;
	private float       iceHeight;
	private bool        isActive = true;
	
	private bool        isShatterStarted = false;
	
    private const float freezedStarScale = 0.95f;

    [System.NonSerialized] public Color  _iceColor;
    
	private void Awake()
    {
		soundPlayer = GameSoundPlayer.Get(gameObject);
    }
    
    public void Init(Star aStar, float aDuration, Vector3 offset, Vector3 scale)
	{
        Init(aStar);

		duration     = aDuration;
        starTransform = aStar.transform;
        
		transform.parent        = starTransform;
		transform.localPosition =  offset;
        transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0.0f, 360.0f));

		iceRenderer = iceBlock.GetComponent<Renderer>();
		// Renderer.material gives this renderer its own material instance, so colour changes here
		// affect only this block.
		iceMaterial = iceRenderer.material;

		star._SetInnerCoreSpeedFactor(0, star.currentSpeed / breakSpeed, null);

        Vector3 extent = iceRenderer.bounds.size;
		
		iceHeight      = extent.z;
		// Depth the star is held at in every LateUpdate. It starts from the boundary shape's front
		// and subtracts the offset's z scaled by the frozen star scale, then half the scaled ice
		// height.
		starZ          = star.boundaryShape.frontZ - offset.z * freezedStarScale - iceHeight * scale.z * 0.5f;

        // The block starts at 1.5 times its size and shrinks to scale in 0.15 s. The star then
        // squashes to 0.75 and settles at 0.95, for 0.3 s in all.
        transform.localScale = scale * 1.5f;
        
        var t1 = HOTween.To(transform, 
            0.15f,
            new TweenParms()
                .Prop("localScale", scale)
                .Ease(EaseType.Linear)
            );

        var t2 = HOTween.To(star.transform, 
            0.05f,
            new TweenParms()
                .Prop("localScale", new Vector3(0.75f, 0.75f, 0.75f))
                .Ease(EaseType.EaseInSine)
            );
        
        var t3 = HOTween.To(star.transform, 
            0.1f,
            new TweenParms()
                .Prop("localScale", new Vector3(freezedStarScale, freezedStarScale, freezedStarScale))
                .Ease(EaseType.EaseInSine)
            );

        var seq = new Sequence(new SequenceParms());
        // The sequence is tagged with the game tween id.
        seq.intId = Config.tweenIdGame;
        seq.Append(t1);
        seq.Append(t2);
        seq.Append(t3);
        seq.Play();
        
		_iceColor = iceMaterial.color;
        Color myColor = _iceColor;
		// The original colour is the tween target and the field starts at alpha 0. The tween
		// changes only the field, so OnIceCubeColorAnimUpdate copies it to the material on every
		// tween step.
		_iceColor.a = 0;
		iceMaterial.color = _iceColor;
        
		HOTween.To(this, 
            0.15f,
            new TweenParms()
                .Prop("_iceColor", myColor)
				.OnUpdate(OnIceCubeColorAnimUpdate)
            );
		
		soundPlayer.Play(soundFreeze, 1, 0, 0, false);
	}
    
    private void LateUpdate()
    {
        Vector3 starPos = starTransform.localPosition;

        // The timer advances only while active; after a stage or level ends the star stays frozen
        // but its depth is still pinned below.
        if (isActive)
        {
            float delta = Time.deltaTime;
            time += delta;
            
            if (time >= duration)
            {
                UnFreeze();
            }
            else if (time > duration - shakeDuration)
            {
                // shake
                float t = 1.0f - (duration - time) / shakeDuration;
                // t runs from 0 to 1 over the last shakeDuration seconds: with duration 10 and
                // time 8, t = 0.5, and a four-sprite array shows index 2. Since time is below
                // duration here, t stays below 1 and the index stays below the array length.
                ChangeShatterSprite((int)(t * shatterSprites.Length));

                // Each axis is offset by up to t * 0.009 with a random sign, as Random.Range(0, 2)
                // returns 0 or 1.
                float x = Random.Range(0.0f, 1.0f) * t * 0.009f * Mathf.Pow(-1, Random.Range(0, 2));
                float y = Random.Range(0.0f, 1.0f) * t * 0.009f * Mathf.Pow(-1, Random.Range(0, 2));
                starPos.x += x;
                starPos.y += y;

                if (!isShatterStarted)
                {
                    // The crack sound plays once, on the first frame of the shake.
                    isShatterStarted = true;
                    soundPlayer.Play(soundCrack, 1, 0, 0, false);
                }
            }
        }

        // The depth is forced on every frame, shaking or not.
        starPos.z = starZ;
        starTransform.localPosition = starPos;
    }
    
    private void ChangeShatterSprite(int index)
    {
		// The sprite is reassigned only when the index changes.
		if (shatterSpriteIndex != index)
		{
			shatterSpriteIndex = index;
			shatter.sprite = shatterSprites[index];
		}
    }
    
    private void OnIceCubeColorAnimUpdate()
	{
        iceMaterial.color = _iceColor;
	}

    private void UnFreeze()
    {
        // Undoes the squash tween and restarts the inner core before the star is told the freeze
        // is over.
        starTransform.localScale = Vector3.one;

        star._SetInnerCoreSpeedFactor(1, 1);
		
        star.OnFreezeDidFinish();

        Explode();
		// Detach also destroys this game object.
		Detach();
	}

	private void Explode()
	{
		int pieceCount = explodePieces.Length;
        
        // average of the width in x and y
		Vector3 extent  = iceRenderer.bounds.size;
		// Pieces spread over a square centred on the block, whose side is the average of the
		// block's x and y widths.
		float range = (extent.x + extent.y) * 0.5f;
        
        Vector3 pos = transform.position;

        Vector3 iceScale = transform.localScale;
        
		for (int i = 0; i < 15; ++i)
		{
			// Fifteen pieces cycle through the prefabs; explodePieces must not be empty, as i % 0
			// throws.
			GameObject piece = Instantiate(explodePieces[i % pieceCount]);
			Transform pieceTransform = piece.transform;

			Vector3 piecePos = pos + new Vector3(
				range * 0.5f - Random.Range(0.0f, range),
				range * 0.5f - Random.Range(0.0f, range),
				0);
			pieceTransform.position = piecePos;

			float pieceScale = Random.Range(0.7f, 1.0f);
			Vector3 localScale = pieceTransform.localScale;
			pieceTransform.localScale = new Vector3(
				iceScale.x * localScale.x * pieceScale,
				iceScale.y * localScale.y * pieceScale,
				iceScale.z * localScale.z * pieceScale);

			piece.AddComponent<Remover>();
			Rigidbody body = piece.AddComponent<Rigidbody>();

			float force = Random.Range(4.0f, 6.0f);
			// Each piece is pushed along the angle iMath.Angle2D gives for its offset from the
			// block's centre, with 4 to 6 units of impulse in x and y and -1 to -2 in z.
			float angle = iMath.Angle2D(1, 0, piecePos.x - pos.x, piecePos.y - pos.y) * Mathf.Deg2Rad;
			body.AddForce(
				new Vector3(Mathf.Cos(angle) * force, Mathf.Sin(angle) * force, Random.Range(-1.0f, -2.0f)),
				ForceMode.Impulse);
			body.AddTorque(
				new Vector3(Random.Range(0.0f, 15.0f), Random.Range(0.0f, 15.0f), Random.Range(0.0f, 15.0f)),
				ForceMode.Impulse);
		}
		Instantiate(explodeSmokePrefab).transform.position = pos;
		
		star.soundManager.Play(soundExplode, 1);
	}
    
    public override void OnStarDetached()
	{
		base.OnStarDetached();

        transform.localPosition = Vector3.zero;
        
        // adjust the scale in z so that the ice cube just sits
        // in the star
        Vector3 myScale = transform.localScale;
        // The z scale is set so the block's depth matches the star's, then all axes grow by 10
        // percent: a star depth of 2 and an ice height of 1 give 2.2.
        myScale.z = star.size.z / iceHeight;
        myScale *= 1.1f;
        transform.localScale = myScale;
        
		// Stops the freeze and crack sounds when the star is detached.
		soundPlayer.Stop();
	}
	
	public override void Detach()
	{
		base.Detach();
		
        Destroy(gameObject);
	}
	
	#region Event

    private void Disable()
	{
        // Stops the countdown only; LateUpdate keeps pinning the star's depth.
        isActive = false;
	}

    private void OnStageFailed()
    {
		Disable();
    }

	private void OnStageCompleted()
	{
        Disable();
	}

	private void OnLevelCompleted()
	{
        Disable();
	}

	private void OnEnable()
    {
		// Subscribed while enabled and removed again in both OnDisable and OnDestroy.
		EventManager.OnStageFailed    += OnStageFailed;
		EventManager.OnStageCompleted += OnStageCompleted;
		EventManager.OnLevelCompleted += OnLevelCompleted;
    }

	private void OnDisable()
    {
		UnregisterEvents();
	}

	private void OnDestroy()
    {
        UnregisterEvents();
	}
	
	private void UnregisterEvents()
    {
		EventManager.OnStageFailed    -= OnStageFailed;
		EventManager.OnStageCompleted -= OnStageCompleted;
		EventManager.OnLevelCompleted -= OnLevelCompleted;
	}
	
	#endregion
}
