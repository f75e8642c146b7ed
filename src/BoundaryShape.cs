/*
 * Manages a sliceable level shape. Init turns level point data into a mesh through the base
 * DynamicShape, picks or copies its materials, and builds child containers, an optional drop
 * shadow and the starting area. Each cut through CreateSlice or CreateSlice2 keeps one part as the
 * new outline and spawns the other as a RemovedShape pushed by the given force. It also carries
 * decoratives across the cut and, once EnableHistory has run, records the step.
 * GetBackRemovedPiece walks that history back and animates a RegeneratedShape, ResetAll restores
 * the original outline, and private GL helpers draw meshes, paths and decals into the active
 * render target.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;
using GameLogic;
using Holoville.HOTween;

public class BoundaryShape : DynamicShape {
	float OBJECT_PATH_WIDTH = Screen.width / 50f;
	
	float _frontZ;
	/// <summary>
	/// Computed from the mesh height and the local z scale, not read from _frontZ; a height of 0.5
	/// with a z scale of 2 gives -1.
	/// </summary>
	public float frontZ {
		get { return -_meshCreator.settings.height * transform.localScale.z; }
	}

	float _currentArea;
	/// <summary>
	/// Current over original area, e.g. 30 / 40 = 0.75. In demo mode neither area is set, so both
	/// stay 0 and the ratio is NaN.
	/// </summary>
	public float areaPercentage {
		get { return _currentArea / _originalArea; }
	}
	public float currentArea {
		get { return _currentArea; }
	}

	/// <summary>
	/// Suffix for the next removed piece's object name; each cut increments it and ResetAll sets it
	/// back to 0.
	/// </summary>
	int removedShapeIndex;
	/// <summary>
	/// Set once in a non-demo Init as the absolute z gap between the perspective camera and frontZ;
	/// it is not refreshed when the shape moves.
	/// </summary>
	float _distanceFromCamera;
	public float distanceFromCamera {
		get { return _distanceFromCamera; }
	}

	/// <summary>
	/// World-space renderer bounds, used for the swipe start and end positions and for sizing the
	/// shadow.
	/// </summary>
	public Bounds bounds {
		get { return _meshRenderer.bounds; }
	}

	/// <summary>
	/// Starting outline cloned in Init; ResetAll rebuilds the mesh from it and EnableHistory seeds
	/// the history with it.
	/// </summary>
	miraTo.ShapePoint[] originalShapePoints;
	float _originalArea;
	public float originalArea {
		get { return _originalArea; }
	}

	[System.NonSerialized]
	public bool isDebugMode;

	CLevelItem _lvData;
	List<Decal> _decals;
	List<DecorativeObject> _decoratives;
	GameController gameController;
	/// <summary>
	/// Null until EnableHistory runs; while null, cuts are not recorded and GetBackRemovedPiece
	/// returns false.
	/// </summary>
	BoundaryShapeHistory history;
	MeshCreatorSettings _meshSettings;
	/// <summary>
	/// Non-null while a get-back animation runs; it blocks another get-back and is destroyed by the
	/// next cut.
	/// </summary>
	RegeneratedShape regenerated;
	ShapeRegeneraionFx regFx;
	Shake _shake;
	Transform _shadow;
	Vector2 _shadowSize;
	/// <summary>
	/// Stored so that the shape position minus this value gives the shadow position. UpdateShadow
	/// tweens it by the name "_shadowOffset", so renaming the field breaks the animated update.
	/// </summary>
	[System.NonSerialized]
	public Vector3 _shadowOffset;
	Transform _starContainer;
	Transform _obstacleContainer;
	Transform _ironEdgeContainer;
	Transform _othersContainer;
	Transform _decalContainer;
	Transform _decorativeContainer;
	Transform _fxContainer;

	/// <summary>
	/// Static, so the shared "ShapePathEndCap" end cap is registered with VectorLine only by the
	/// first non-demo Init of any instance.
	/// </summary>
	static bool isLineCapInit;

	/** public properties **/
	public List<Decal> decals {
		get { return _decals; }
	}

	public List<DecorativeObject> decoratives {
		get { return _decoratives; }
	}

	public MeshCreatorSettings meshSettings {
		get { return _meshSettings; }
	}

	public CLevelItem LvData {
		get { return _lvData; }
	}

	public Transform starContainer {
		get { return _starContainer; }
	}

	public Transform obstacleContainer {
		get { return _obstacleContainer; }
	}

	public Transform ironEdgeContainer {
		get { return _ironEdgeContainer; }
	}

	public Transform othersContainer {
		get { return _othersContainer; }
	}

	public Transform decalContainer {
		get { return _decalContainer; }
	}

	public Transform decorativeContainer {
		get { return _decorativeContainer; }
	}

	public Transform fxContainer {
		get { return _fxContainer; }
	}

	/**
	 * @params
	 * controller : GameController MonoBehaviour
	 * lvData : Level Shape Data
	 */
	public void Init(GameController controller, CLevelItem lvdata, MeshCreatorSettings meshSettings, bool isDemo = false, Material[] inMats = null) {
		_meshSettings = meshSettings;
		gameController = controller;
		_lvData = lvdata;

		List<LevelShapePointData> points = _lvData.points;
		miraTo.ShapePoint[] shapePoints = new miraTo.ShapePoint[points.Count];
		for (int i = 0; i < points.Count; i++) {
			Vector2 vec = points[i].point;
			// Each level point becomes a ShapePoint carrying its coordinates, type and original
			// index i.
			shapePoints[i] = new miraTo.ShapePoint(vec.x, vec.y, points[i].type, i, false);
		}
		
		// Cloned so the kept originals are a separate array from the one handed to the mesh.
		originalShapePoints = (miraTo.ShapePoint[])shapePoints.Clone();

		Texture texture = null;
		GetTextureSubFixForQuailtySettings();

		Material[] materials = null;

		if (!isDemo) {
			GameRes Res = Singleton<GameLogicMgr>.Instance.res;

			if (inMats == null) {
				materials = new Material[3]; // 0: back, 1: front, 2: inside
				// The front and back materials are instantiated copies, so assigning textures to
				// them leaves the resource materials unchanged; the inside material stays shared.
				Material frontMat = Material.Instantiate(Res.GetMaterial("ShapeWood"));
				Material backMat = Material.Instantiate(Res.GetMaterial("ShapeWoodBg"));
				Material sideMat = Res.GetMaterial("ShapeWood_Inside");

				texture = Res.GetTexture2D("Shape_Wood");
				frontMat.mainTexture = texture;
				backMat.mainTexture = Res.GetTexture2D("Shape_Wood_Bg");

				materials[0] = backMat;
				materials[1] = frontMat;
				materials[2] = sideMat;
			} else {
				materials = inMats;
				// A caller-supplied array must hold at least two materials, since the front
				// texture is read from index 1 and replaced below.
				texture = materials [1].mainTexture;
			}

			if (texture != null) {
				// Records the texture's pixel size in the settings; when no texture is found the
				// previous value stays.
				meshSettings.textureSzie = new Vector2((float)texture.width, (float)texture.height);
			}
			
			// The base Init runs first because CreateTextureWithPaths below reads the mesh
			// creator's settings and top bounds.
			Init(shapePoints, materials, _meshSettings);


			// add Merge path
			if (!isLineCapInit) {
				isLineCapInit = true;
				var lineCapMat = Material.Instantiate(Res.GetMaterial("mat_ShapePathCap"));
				VectorLine.SetEndCap("ShapePathEndCap", EndCap.Mirror, lineCapMat, new Texture2D[]{ Res.GetTexture2D("tex_ShapePathCap") });
			}

			Material pathMat = Material.Instantiate(Res.GetMaterial("Shape Path"));
			// With a null texture CreateTextureWithPaths returns null, so the front material then
			// has no texture.
			materials[1].mainTexture = CreateTextureWithPaths(texture, pathMat);
			
		} else {
			if (inMats == null) {
				materials = new Material[3]; // 0: back, 1: front, 2: inside
				GameRes Res = Singleton<GameLogicMgr>.Instance.res;
				Material boxMat = Res.GetMaterial("ShapeWood");
				Material imbetMat = Res.GetMaterial("ShapeWood_Inside");
				// Both faces share one uninstanced material, and nothing on this path assigns
				// textures.
				materials[0] = materials[1] = boxMat;
				materials[2] = imbetMat;
			} else {
				materials = inMats;
			}
			// Tolerates a null front material in a caller-supplied array.
			texture = materials[1] != null ? materials[1].mainTexture : null;
			if (texture != null) meshSettings.textureSzie = new Vector2((float)texture.width, (float)texture.height);
			Init(shapePoints, materials, _meshSettings);
		}

		_starContainer = NewTrans("Stars", -0.2f);
		_obstacleContainer = NewTrans("Obstacles", -0.1f);
		_ironEdgeContainer = NewTrans("Iron Edges", -0.1f);
		_othersContainer = NewTrans("Others", -0.3f);
		_fxContainer = NewTrans("Fx", -10f);

		if (!isDemo && QualityManager.qualitySettings.gameQuality == QualityManager.QualityLevel.High) {
			// create shadow game object
			
			GameRes Res = Singleton<GameLogicMgr>.Instance.res;
			GameObject shadow = new GameObject("Shadow");
			_shadow = shadow.transform;
			// Parented to the shape's parent rather than to the shape, so the shape's rotation and
			// scale do not reach it; UpdatePosition moves it each frame instead.
			_shadow.parent = transform.parent;
			shadow.layer = gameObject.layer;
			
			SpriteRenderer spr = shadow.AddComponent<SpriteRenderer>() as SpriteRenderer;
			spr.sprite = Res.GetSprite("Shape Shadow");
			spr.color = new Color(1f, 1f, 1f, 0.4f);
			// The sprite's world size at scale 1, which UpdateShadow divides by to size the
			// shadow.
			_shadowSize = spr.bounds.size;
			
			// Placed at once, without a tween, for the first frame.
			UpdateShadow(false);
		}

		if (!isDemo) {
			SetDecoratives();

			// Original and current area start equal, so areaPercentage starts at 1.
			_originalArea = _currentArea = miraTo.iMath.ShapeArea(shapePoints);
			_distanceFromCamera = Mathf.Abs(GameController.cameraPerspective.transform.position.z - frontZ);
		}
	}

	/// <summary>
	/// Creates a child on this object's layer; SetParent with false keeps local values, so the z
	/// offset is relative to the shape.
	/// </summary>
	Transform NewTrans(string name, float z) {
		Transform trans = (new GameObject(name) {
			layer = gameObject.layer
		}).transform;
		trans.SetParent(transform, false);
		trans.localPosition = new Vector3(0, 0, z);
		return trans;
	}

	/// <summary>
	/// Also removes the shadow, which is a sibling rather than a child and would otherwise outlive
	/// the shape.
	/// </summary>
	public void Destroy() {
		if (_shadow != null) {
			Destroy(_shadow.gameObject);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Maps material quality to a texture-name suffix: empty for high, "-Mid" for medium, "-Low"
	/// for any other level.
	/// </summary>
	string GetTextureSubFixForQuailtySettings() {
		if (QualityManager.qualitySettings.materialQuality == QualityManager.QualityLevel.High) {
			return string.Empty;
		} else if (QualityManager.qualitySettings.materialQuality == QualityManager.QualityLevel.Medium) {
			return "-Mid";
		} else {
			return "-Low";
		}
	}

	/// <summary>
	/// Sizes the shadow to 1.5 times the mesh bounds relative to the sprite, clamped to 0.25–1.5 in
	/// x and 0.25–2.5 in y; bounds 4 wide over a 2-wide sprite give 3, clamped to 1.5. The target
	/// point is the bounds center plus the transform position, shifted 0.3 right and 0.3 down at z
	/// 0.49. Does nothing when no shadow exists.
	/// </summary>
	void UpdateShadow(bool withAnimation = true) {
		if (_shadow == null) {
			return;
		}

		Bounds bound = _meshRenderer.bounds;
		Vector2 center = bound.center;
		float scaleX = bound.size.x / _shadowSize.x * 1.5f;
		float scaleY = bound.size.y / _shadowSize.y * 1.5f;
		Vector3 pos = transform.position;
		Vector3 offset = new Vector3(center.x + pos.x + 0.3f, center.y + pos.y - 0.3f, 0.49f);
		Vector3 newScale = new Vector3(Mathf.Clamp(scaleX, 0.25f, 1.5f), Mathf.Clamp(scaleY, 0.25f, 2.5f), 0f);

		// With position (0,0,0) and target (1.3,1.7,0.49) this gives (-1.3,-1.7,-0.49), and
		// UpdatePosition puts the shadow at position minus that.
		Vector3 desiredShadowOffset = pos - offset;

		if (withAnimation) {
			// Both tweens last 0.1 s; UpdatePosition applies the changing offset each frame.
			HOTween.To(this, 0.1f, new TweenParms().Prop("_shadowOffset", desiredShadowOffset).Ease(EaseType.EaseOutSine));
			HOTween.To(_shadow, 0.1f, new TweenParms().Prop("localScale", newScale).Ease(EaseType.EaseOutSine));
		} else {
			_shadow.position = _shadowOffset = desiredShadowOffset;
			_shadow.localScale = newScale;
		}
	}

	/// <summary>
	/// Runs the base update, then keeps the shadow following the shape.
	/// </summary>
	protected override void Update() {
		base.Update();
		UpdatePosition();
	}

	/// <summary>
	/// Keeps sliceInfo.part1 as the outline, cuts the mesh, refreshes the shadow and area, and
	/// cancels any running regeneration. part2 becomes a new RemovedShape pushed by splitForce and
	/// splitTorque, and decoratives are moved or split across the cut. The history records
	/// usingFirstShape as its remaining-part flag.
	/// </summary>
	public RemovedShape CreateSlice2(Vector2 point1, Vector2 point2, SliceInfo sliceInfo, Vector3 splitForce, Vector3 splitTorque, Vector3 removedShapeOffset, Plane[] slicePlanes, bool usingFirstShape, bool firstShapeIsToTheRightOfCut) {
		_shapePoints = sliceInfo.part1;
		CutShape2(sliceInfo, point1, point2, usingFirstShape, firstShapeIsToTheRightOfCut);

		UpdateShadow(true);
		// Computed from the kept part assigned above.
		_currentArea = miraTo.iMath.ShapeArea(_shapePoints);

		// A cut during a get-back animation destroys the regenerated piece and clears the field,
		// so another get-back becomes possible.
		if (regenerated != null) {
			Destroy(regenerated.gameObject);
			regenerated = null;
		}

		// Named with the running index, e.g. "Shape_Removed_0" for the first cut after Init or
		// ResetAll.
		GameObject go = new GameObject("Shape_Removed_" + removedShapeIndex);

		RemovedShape slice = go.AddComponent<RemovedShape>();
		slice.Init(gameController, sliceInfo.part2, this, _meshSettings, _meshCreator);
		slice.AddForce(splitForce, splitTorque);

		removedShapeIndex++;

		// Runs after the removed piece exists, since decoratives that stay with it are reparented
		// to its transform.
		SliceObjectsOnShape(point1, point2, sliceInfo.part2, slice, splitForce, splitTorque, removedShapeOffset, slicePlanes);

		if (history != null) {
			// Records the kept outline with a mesh snapshot taken after the cut, plus the cut line
			// that GetBackRemovedPiece replays.
			history.AddBoundaryShapeHistory(sliceInfo.part1, _meshCreator.GetSnapShot());
			history.AddRemovedShapeHistory(null, point1, point2, usingFirstShape, firstShapeIsToTheRightOfCut);
		}

		return slice;
	}

	/// <summary>
	/// Same steps as CreateSlice2, but with caller-supplied part arrays and the mesh cut through
	/// CutShape; the history records firstShapeRemaining as its remaining-part flag.
	/// </summary>
	public RemovedShape CreateSlice(Vector2 point1, Vector2 point2,
	                                ref miraTo.ShapePoint[] part1, ref miraTo.ShapePoint[] part2, 
	                                bool firstShapeRemaining, Vector3 splitForce, Vector3 splitTorque, Vector3 removedShapeOffset, Plane[] slicePlanes, bool usingFirstShape, bool firstShapeIsToTheRightOfCut) {
		_shapePoints = part1;
		CutShape(part1, point1, point2, usingFirstShape, firstShapeIsToTheRightOfCut);

		UpdateShadow(true);
		_currentArea = miraTo.iMath.ShapeArea(_shapePoints);

		if (regenerated != null) {
			Destroy(regenerated.gameObject);
			regenerated = null;
		}

		GameObject go = new GameObject("Shape_Removed_" + removedShapeIndex);

		RemovedShape slice = go.AddComponent<RemovedShape>();
		slice.Init(gameController, part2, this, _meshSettings, _meshCreator);
		slice.AddForce(splitForce, splitTorque);

		removedShapeIndex++;

		SliceObjectsOnShape(point1, point2, part2, slice, splitForce, splitTorque, removedShapeOffset, slicePlanes);

		if (history != null) {
			history.AddBoundaryShapeHistory(part1, _meshCreator.GetSnapShot());
			history.AddRemovedShapeHistory(null, point1, point2, firstShapeRemaining, firstShapeIsToTheRightOfCut);
		}

		return slice;
	}

	/// <summary>
	/// A decorative crossed by the cut line is split, offset and kicked, and any new piece gets a
	/// collider, a rigidbody impulse and a Remover. One lying inside the removed outline is offset
	/// and either kicked or attached to the removed piece. Decoratives that pass neither test stay.
	/// </summary>
	void SliceObjectsOnShape(Vector2 slicePoint1, Vector2 slicePoint2, 
	                         miraTo.ShapePoint[] removedShapePoint, RemovedShape removedShape,
	                         Vector3 baseForce, Vector3 baseTorque,
	                         Vector3 removedShapeOffset, Plane[] slicePlanes) {
		if (_decoratives != null && _decoratives.Count > 0) {
			// The force magnitude decides whether whole decoratives on the removed part are kicked
			// or ride along.
			float _baseForce = baseForce.magnitude;

			GameObject newDeco = null;
			for (int i = 0; i < _decoratives.Count; i++) {
				DecorativeObject deco = _decoratives [i];

				// check is decorative object on hand
				if (deco.Slice(slicePoint1, slicePoint2, slicePlanes, out newDeco)) {
					deco.transform.Translate(removedShapeOffset);
					deco.Kick(baseForce * Random.Range(1.1f, 1.25f), baseTorque * Random.Range(1, 1.2f));

					if (newDeco) {
						newDeco.transform.Translate(removedShapeOffset);
						newDeco.AddComponent<Remover>();
						newDeco.AddComponent<BoxCollider>();
						Rigidbody r = newDeco.AddComponent<Rigidbody>();
						r.AddForce(baseForce * Random.Range(1f, 1.25f), ForceMode.Impulse);
						r.AddTorque(baseTorque * Random.Range(0.15f, 0.2f), ForceMode.Impulse);
					}

					// Steps back so the next item is not skipped; this assumes the handled
					// decorative has left _decoratives during that step (DetachObject removes
					// one).
					i--;
				} else if (miraTo.iMath.PointInPolygon(deco.transform.position, removedShapePoint)) {
					deco.transform.Translate(removedShapeOffset);
					
					// A force of (4,5,0) has magnitude about 6.4 and kicks; (3,4,0) has magnitude
					// 5 and attaches.
					if (_baseForce > 6) {
						deco.Kick(baseForce * Random.Range(1.1f, 1.25f), baseTorque * Random.Range(1, 1.2f));
					} else {
						// Reparented to the removed piece so it moves with that piece.
						deco.transform.parent = removedShape.transform;
						deco.Detach();
					}
					
					i--;
				}
			}
		}
	}

	/// <summary>
	/// Adds the Shake component on first use and reuses it afterwards; ResetAll resets it when
	/// present.
	/// </summary>
	public void Shake(float magnitude, float time, float maxMagnituteTime = 0f, bool useUnscaledTime = false) {
		if (_shake == null) {
			_shake = gameObject.AddComponent<Shake>();
		}
		_shake.StartShake(magnitude, time, maxMagnituteTime, useUnscaledTime);
	}

	const float MAX_ROTATE_ANGLE = 7.5f;
	public void Rotate(float ratio) {
		// Yaw only and absolute: a ratio of 1 gives 7.5 degrees about y, and -0.5 gives -3.75.
		transform.rotation = Quaternion.Euler(0f, MAX_ROTATE_ANGLE * ratio, 0f);
	}
	
	public void SetPoistion(Vector3 position) {
		transform.position = position;
		if (_shadow) {
			// Moves the shadow in the same call, so it keeps its offset without waiting for
			// Update.
			_shadow.position = position - _shadowOffset;
		}
	}

	void UpdatePosition() {
		if (_shadow) {
			_shadow.position = transform.position - _shadowOffset;
		}
	}

	/// <summary>
	/// Restores the index and area, destroys decoratives and decals, resets the shake, rebuilds the
	/// outline and mesh from the originals, snaps the shadow and clears the history.
	/// </summary>
	public void ResetAll() {
		removedShapeIndex = 0;

		_currentArea = _originalArea;

		RemoveAllDecoratives();
		RemoveAllDecals();

		if (_shake != null) {
			_shake.Reset();
		}

		// A fresh clone, so the current outline stays a separate array from originalShapePoints.
		_shapePoints = (miraTo.ShapePoint[])originalShapePoints.Clone();
		CreateShape(originalShapePoints);

		UpdateShadow(false);
		SetDecoratives();
		SetDecals();

		if (history != null) {
			history.Reset();
		}
	}
	
	/// <summary>
	/// Starts just past the right edge at half the screen width plus half the shape width plus
	/// 0.25, so a 10-wide screen and a 4-wide shape start at x 7.25. It then tweens back to the
	/// current position after the delay, and the swoosh plays when the tween starts playing.
	/// </summary>
	public void SwipeInAnimation(float time, float delay = 0) {
		Vector3 originalPosition = transform.position;
		Vector2 screen = GameController.active.GetScreenSize (transform);
		
		Vector3 shapePosition = new Vector3((screen.x * 0.5f) + (bounds.size.x * 0.5f) + 0.25f, originalPosition.y, originalPosition.z);
		// SetPoistion also moves the shadow, so it starts beside the shape.
		SetPoistion(shapePosition);
		
		TweenParms tween = new TweenParms ();
		tween.OnPlay(OnSwipeInAnimationPlay);
		tween.Delay(delay);
		tween.Prop ("position", originalPosition);
		tween.Ease(EaseType.EaseOutSine);
		HOTween.To (transform, time, tween);
	}

	void OnSwipeInAnimationPlay() {
		gameController.soundManager.PlayStageClearSwoosh();
	}
	
	/// <summary>
	/// Tweens to just past the left edge; a 10-wide screen and a 4-wide shape give -2 - 6 = -8.
	/// With destroy set, the parameterless Destroy runs on completion and removes the shadow too.
	/// The sound plays at once.
	/// </summary>
	public void SwipeOutAnimation(float time, bool destroy) {
		Vector3 position = transform.position;
		Vector2 screen = GameController.active.GetScreenSize (transform);
		
		Vector3 shapePosition = position;
		
		shapePosition.x = -(bounds.size.x * 0.5f) - (screen.x * 0.5f + 1);
		
		TweenParms tween = new TweenParms ();
		tween.Prop ("position", shapePosition);
		tween.Ease(EaseType.EaseInCubic);
		if (destroy) tween.OnComplete(Destroy);
		HOTween.To (transform, time, tween);

		gameController.soundManager.PlayStageClearSwoosh();
	}

	/// <summary>
	/// Returns a readable Texture2D copy of mainTexture, drawn into a temporary render texture and
	/// read back; a null input is returned as is.
	/// </summary>
	Texture CreateTextureWithPaths(Texture mainTexture, Material pathMaterial) {
		if (mainTexture == null) return mainTexture;
		int width = mainTexture.width, height = mainTexture.height;
		
		// stroke
		Vector3 strokeScale = new Vector3(0.1f, 0.1f, 0.1f);
		// Aspect correction: a 1024 by 512 texture gives a stroke scale of (0.1, 0.2, 0.1).
		if (width > height) {
			strokeScale.y *= (float)width / (float)height;
		} else {
			strokeScale.x *= (float)height / (float)width;
		}

		if (_meshCreator.settings.uvModel == MeshCreatorSettings.enUVMode.GreaterOrEqualHeight) {
			Bounds topBounds = _meshCreator.topBounds;
			float mul = 0f;
			Vector2 textureSize = _meshCreator.settings.textureSzie * 0.01f; // convert to m
			// Grows by the larger ratio of top bounds to texture size; a top 5.12 m wide over a
			// 512-pixel texture gives 1.
			mul = Mathf.Max(mul, topBounds.size.x / textureSize.x);
			mul = Mathf.Max(mul, topBounds.size.y / textureSize.y);
			strokeScale *= mul;
		}

		// Everything drawn until ReleaseTemporary goes into this target, so RenderTexture.active
		// is set back to null afterwards.
		RenderTexture renderTexture = RenderTexture.GetTemporary(width, height);

		RenderTexture.active = renderTexture;
		GL.Clear(false, true, Color.black);
		GL.PushMatrix();
		// Pixel matrix with top 0 and bottom at height, so the full-size rect covers the whole
		// target.
		GL.LoadPixelMatrix(0, width, height, 0);
		Graphics.DrawTexture(new Rect(0, 0, width, height), mainTexture);
		GL.PopMatrix();

		Texture2D resultTexture = new Texture2D(width, height);
		// ReadPixels copies from the active render texture, so it must run before active is reset;
		// Apply uploads without mipmaps.
		resultTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		resultTexture.Apply(false);

		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary(renderTexture);

		return resultTexture;
	}

	/// <summary>
	/// Builds a vector line for the path, draws its mesh into the active target at unit scale with
	/// no rotation, then destroys the temporary line object.
	/// </summary>
	void RenderPath(PathData pathData, Material material, string endCapName, float width, Vector3 textureScale) {
		VectorLine vl = DrawPath(pathData, material, endCapName, width);

		GameObject goPath = vl.vectorObject;
		RenderMesh(vl.mesh, goPath.GetComponent<MeshRenderer>().materials, Vector2.zero, Vector2.one, 0f, textureScale);

		DestroyImmediate(goPath);
	}

	// pos is in meter unit, anchored to shape center
	void RenderDecal(Material material, Vector3 pos, Vector2 scale, float rotation, int shapeTextureWidth, int shapeTextureHeight, Vector3 textureScale) {
		Texture texture = material.mainTexture;
		
		Vector2 size = new Vector2(texture.width / 100f, texture.height / 100f);
		MeshBuilder meshBuilder = new MeshBuilder();
		miraTo.MeshTools.BuildQuad(meshBuilder, 
		                           new Vector3(-size.x * 0.5f, -size.y * 0.5f, 0f), 
		                           new Vector3(-size.x * 0.5f, size.y * 0.5f, 0f),
		                           new Vector3(size.x * 0.5f, size.y * 0.5f, 0f),
		                           new Vector3(size.x * 0.5f, -size.y * 0.5f, 0f),
		                           new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0));
		
		RenderMesh(meshBuilder.CreateMesh(), new Material[] { material }, new Vector2(pos.x / (shapeTextureWidth / 100f), pos.y / (shapeTextureHeight / 100f)), scale, rotation, textureScale);
	}

	/// <summary>
	/// Draws the closed outline as a straight line of borderData.size width, textured from
	/// "Borders/" plus the decal's texture name, with borderData.alpha. It then unloads the texture
	/// and destroys the line object.
	/// </summary>
	void RenderBorder(LevelBorderData borderData, Vector3 textureScale) {
		DecalData decalData = new DecalData("Dragon", "dragon");

		if (decalData == null) {
			Debug.LogError("Decal Data not found!");
			return;
		}

		Texture2D texture = Resources.Load<Texture2D>("Borders/" + decalData.textureFilename);
		if (texture == null) {
			Debug.LogError("Border Texture not found!");
			return;
		}

		// A new material copy, so setting its texture leaves the shared "Shape Decal" material
		// unchanged.
		Material mat = new Material(Singleton<GameLogicMgr>.Instance.res.GetMaterial("Shape Decal"));
		mat.mainTexture = texture;
		
		int pointsCount = _shapePoints.Length;
		Vector3[] points = new Vector3[pointsCount + 1];
		for (int i = 0; i < pointsCount; i++) {
			points[i] = new Vector3(_shapePoints[i].x, _shapePoints[i].y, 0);
		}
		points[pointsCount] = points[0]; // make a loop path back to original point

		VectorLine vl = DrawPath(points, null, null, borderData.size, false, true);

		RenderMesh(vl.mesh, new Material[]{mat}, Vector2.zero, Vector2.one, 0f, textureScale, borderData.alpha);

		Resources.UnloadAsset(texture);
		DestroyImmediate(vl.vectorObject);
	}

	/// <summary>
	/// Draws the mesh triangles with immediate-mode GL into the active target in 0–1 orthographic
	/// space. The mesh is scaled by textureScale times scale, rotated by rotation degrees about z
	/// and centred at (0.5, 0.5).
	/// </summary>
	void RenderMesh(Mesh mesh, Material[] materials, Vector2 offset, Vector2 scale, float rotation, Vector3 textureScale, float alpha = 1f) {
		GL.PushMatrix();
		GL.LoadIdentity();
		GL.LoadOrtho();
		GL.MultMatrix(Matrix4x4.TRS(new Vector3(0.5f, 0.5f, 0.5f), 
		                            Quaternion.Euler(0, 0, rotation), 
		                            new Vector3(textureScale.x * scale.x, textureScale.y * scale.y, textureScale.z)));
		
		Vector3[] vertices = mesh.vertices;
		Color[] mcolors = mesh.colors;
		Vector2[] uvs = mesh.uv;
		
		for (int i = 0; i < mesh.subMeshCount; i++) {
			// materials needs one entry per submesh; pass 0 of material i is set before its
			// triangles are sent.
			materials[i].SetPass(0);
			GL.Begin(GL.TRIANGLES);
			int[] indices = mesh.GetTriangles(i);
			for (int j = 0; j < indices.Length; j++) {
				int index = indices[j];
				Vector3 vertex = vertices[index];
				Vector2 uv = uvs[index];
				// Vertices without a colour fall back to white, and alpha scales all four channels
				// either way.
				GL.Color((index < mcolors.Length) ? mcolors[index] * alpha : Color.white * alpha);
				GL.TexCoord2(uv.x, uv.y);
				GL.Vertex3(vertex.x, vertex.y, vertex.z);
			}
			GL.End();
		}
		
		GL.PopMatrix();
	}

	/* VectorLine Helpers */
	VectorLine DrawPath(PathData pathData, Material material, string endCapName, float width) {
		// For a closed path the last stored point is left out, so five stored points give four
		// line points; z is flattened to 0.
		List<Vector3> points = pathData.points;
		bool closed = pathData.closed;
		int pLength = closed ? points.Count - 1 : points.Count;
		
		Vector3[] linePoints = new Vector3[pLength];
		for (int i = 0; i < pLength; i++) {
			linePoints[i] = new Vector3(points[i].x, points[i].y, 0);
		}
		
		return DrawPath(linePoints, material, endCapName, width, pathData.spline, closed);
	}
	
	/// <summary>
	/// A spline is resampled at ten segments per unit of length, counting the closing edge when
	/// closed: a length of 2.35 gives 23 segments and a 24-point line, and lengths under 0.1 give
	/// 0. Other paths use the points directly. Only open lines take the end cap.
	/// </summary>
	VectorLine DrawPath(Vector3[] points, Material material, string endCapName, float width, bool isSplide, bool closed) {
		VectorLine outLine;

		if (isSplide) {
			float pathLength = miraTo.iMath.LineLength(points);
			if (closed) pathLength += Vector3.Distance(points[0], points[points.Length - 1]);
			int lineSegments = (int)(pathLength * 10f);
			
			outLine = new VectorLine(name, new Vector3[lineSegments + 1], material, width, LineType.Continuous, Joins.Weld);
			
			outLine.MakeSpline(points, lineSegments, closed);
		} else {
			outLine = new VectorLine(name, points, material, width, LineType.Continuous, Joins.Weld);
		}

		outLine.AddNormals();
		outLine.continuousTexture = true;

		if (!closed && !string.IsNullOrEmpty(endCapName)) {
			outLine.endCap = endCapName;
		}

		// Draw3D builds the mesh that RenderPath and RenderBorder read from vl.mesh.
		outLine.Draw3D();
		
		return outLine;
	}

	// For internal use
	const int PATH_NUMBER_OF_SEGMENT_PER_UNIT = 10;

	/// <summary>
	/// Snapshot loaded at the start of a get-back and loaded again, with true, when its animation
	/// ends; null otherwise.
	/// </summary>
	MeshCreator.MeshSnapShot lastSnapShot;

	void SetDecoratives() {
	}

	/// <summary>
	/// Instantiates the prefab and registers its DecorativeObject, so the prefab must carry that
	/// component.
	/// </summary>
	DecorativeObject AddDecorative(GameObject prefab, Vector2 position, Quaternion rotation) {
		DecorativeObject decorative = Instantiate(prefab).GetComponent<DecorativeObject>();
		AddDecorative(decorative, position, rotation);
		return decorative;
	}

	/// <summary>
	/// Creates the container and list on first use, initialises the decorative against this shape,
	/// and parents it under the container on the container's layer.
	/// </summary>
	void AddDecorative(DecorativeObject decorative, Vector2 position, Quaternion rotation) {
		if (_decorativeContainer == null) {
			_decorativeContainer = (new GameObject("Decoratives") {
				layer = gameObject.layer
			}).transform;
			_decorativeContainer.parent = transform;
		}

		if (_decoratives == null) {
			_decoratives = new List<DecorativeObject>(3);
		}

		decorative.Init(null, this, transform, position, rotation);
		_decoratives.Add(decorative);

		GameObject go = decorative.gameObject;
		go.layer = _decorativeContainer.gameObject.layer;
		go.transform.parent = _decorativeContainer;
	}

	/// <summary>
	/// Destroys the object if it still exists, then drops it from the list; _decoratives must
	/// already exist.
	/// </summary>
	void RemoveDecorative(DecorativeObject decorative) {
		if (decorative != null && decorative.gameObject) {
			Destroy(decorative.gameObject);
		}
		_decoratives.Remove(decorative);
	}

	/// <summary>
	/// Destroys every decorative first, then clears the list, so the list is not changed while it
	/// is iterated.
	/// </summary>
	void RemoveAllDecoratives() {
		if (_decoratives == null || _decoratives.Count == 0) {
			return;
		}

		foreach (DecorativeObject decorative in _decoratives) {
			Destroy(decorative.gameObject);
		}
		_decoratives.Clear();
	}

	/// <summary>
	/// Drops the reference without destroying the object, so later cuts and ResetAll no longer
	/// touch it.
	/// </summary>
	public void DetachObject(DecorativeObject decorative) {
		_decoratives.Remove(decorative);
	}

	/// <summary>
	/// Like AddDecorative, with the decal placed at the given x and y and a z of _frontZ minus the
	/// configured decal distance.
	/// </summary>
	void AddDecal(Decal decal, Vector2 position) {
		if (_decalContainer == null) {
			_decalContainer = (new GameObject("Decals") {
				layer = gameObject.layer
			}).transform;
			_decalContainer.parent = transform;
		}

		if (_decals == null) {
			_decals = new List<Decal>(3);
		}

		decal.boundaryShape = this;
		_decals.Add(decal);

		GameObject go = decal.gameObject;
		go.layer = _decalContainer.gameObject.layer;
		Transform trans = go.transform;
		trans.position = new Vector3(position.x, position.y, _frontZ - miraTo.Config.decalDistanceFromShape);
		trans.parent = _decalContainer;
	}

	void RemoveDecal(Decal decal) {
		if (decal != null && decal.gameObject) {
			Destroy(decal.gameObject);
		}
		_decals.Remove(decal);
	}

	void RemoveAllDecals() {
		if (_decals == null || _decals.Count == 0) {
			return;
		}

		foreach (Decal decal in _decals) {
			Destroy(decal.gameObject);
		}
		_decals.Clear();
	}

	/// <summary>
	/// Drops the decal reference without destroying it, so ResetAll no longer removes it.
	/// </summary>
	public void DetachObject(Decal decal) {
		_decals.Remove(decal);
	}

	void SetDecals() {
	}

	/// <summary>
	/// Instantiates the prefab and registers its Decal component.
	/// </summary>
	Decal AddDecal(GameObject prefab, Vector2 position) {
		Decal decal = Instantiate(prefab).GetComponent<Decal>();
		AddDecal(decal, position);
		return decal;
	}

	/// <summary>
	/// Creates the history once, seeded with the original outline and a snapshot of the mesh as it
	/// is now; later calls do nothing.
	/// </summary>
	public void EnableHistory() {
		if (history != null) {
			return;
		}
		history = new BoundaryShapeHistory(originalShapePoints, _meshCreator.GetSnapShot());
	}

	public bool IsReadyForGetBackPiece() {
		// True only when both histories hold steps and no regeneration is running.
		return !IsHistoryEmpty() && regenerated == null;
	}

	public bool IsHistoryEmpty() {
		return (history == null || history.shapeHistoryCount == 0 || history.removedShapeHistoryCount == 0);
	}

	/// <summary>
	/// Undoes the latest cut. It pops one step from each history, loads that step's mesh snapshot,
	/// replays the recorded cut, and animates a RegeneratedShape coming in along the cut's outward
	/// normal. It then restores the saved outline and area. Returns false when history is off, a
	/// regeneration is running, or both pops fail.
	/// </summary>
	public bool GetBackRemovedPiece() {
		if (history == null || regenerated != null) {
			return false;
		}

		BoundaryShapeState state;
		bool ret1 = history.BackInShapeHistory(out state);

		RemovedShapeState rs;
		bool ret2 = history.BackInRemovedShapeHistory(out rs);

		if (ret1 == false && ret2 == false) {
			return false;
		}

		lastSnapShot = state.meshSnapShot;
		_meshCreator.LoadSnapShot(lastSnapShot, false);

		Vector2 sliceP1, sliceP2;

		sliceP1 = rs.slashPoint1;
		sliceP2 = rs.slashPoint2;
		
		const float offset = 0.35f;
		
		// Replays the recorded cut on the current outline with the recorded side flags.
		CutShape(this._shapePoints, sliceP1, sliceP2, rs.firstShapeRemaining, rs.firstShapeIsToTheRightOfCut);
		
		float dist = Vector2.Distance(sliceP1, sliceP2);
		float xDist = Mathf.Abs(sliceP1.x - sliceP2.x);
		
		// acos(xDist / dist) is the line's angle from the x axis, so this is its complement.
		float dRad = Mathf.PI / 2 - Mathf.Acos(xDist / dist);
		
		// Picks a normal of the cut: for (0,0)-(1,1) the signs match, rad is 3π/4 and dir is about
		// (-0.25, 0.25); for (0,0)-(1,-1) they differ and rad is π/4. Mathf.Sign(0) is 1, so a
		// horizontal cut gets π/2.
		float rad = Mathf.Sign(sliceP2.x - sliceP1.x) != Mathf.Sign(sliceP2.y - sliceP1.y) ? dRad : Mathf.PI - dRad;
		
		Vector2 slicePoint = new Vector2((sliceP1.x + sliceP2.x) / 2, (sliceP1.y + sliceP2.y) / 2);
		
		Vector2 dir = new Vector2(Mathf.Cos(rad) * offset, Mathf.Sin(rad) * offset);
		
		// If the step from the midpoint lands inside the current outline, the normal is turned by
		// π so it points away from it.
		if (miraTo.iMath.PointInPolygon(slicePoint + dir, this._shapePoints)) {
			rad += Mathf.PI;
			
			dir.x = Mathf.Cos(rad) * offset;
			dir.y = Mathf.Sin(rad) * offset;
		}

		// Assigned before the animation starts, so IsReadyForGetBackPiece stays false until
		// OnRegenaretionAnimDidFinish clears it.
		GameObject goRegenarated = new GameObject("Regenerated Shape");
		regenerated = goRegenarated.AddComponent<RegeneratedShape>();
		regenerated.Init(shapePoints, this, _meshSettings, _meshCreator);
		regenerated.StartAnimation(dir, "OnRegenaretionAnimDidFinish");

		ShowRegenerationAnim(new Vector3(sliceP1.x, sliceP1.y, _frontZ - 0.2f), new Vector3(sliceP2.x, sliceP2.y, _frontZ - 0.2f));

		// The history's outline replaces the current one only after the regenerated piece was
		// built, and the area follows it.
		_shapePoints = state.shapePoints;
		_currentArea = miraTo.iMath.ShapeArea(_shapePoints);

		return true;
	}

	/// <summary>
	/// Finishes a get-back: it reloads the stored snapshot with true, updates materials, shakes the
	/// game briefly, and clears regenerated so another get-back can start.
	/// </summary>
	void OnRegenaretionAnimDidFinish() {
		_meshCreator.LoadSnapShot(lastSnapShot, true);
		lastSnapShot = null;

		UpdateMaterials();
		
		GameHelper.Game.Shake(0.075f, 0.15f);

		regenerated = null;
	}

	/// <summary>
	/// Instantiates the regeneration effect under fxContainer on first use and replays it between
	/// the two points each time.
	/// </summary>
	void ShowRegenerationAnim(Vector3 point1, Vector3 point2) {
		if (regFx == null) {
			GameObject regPrefab = Singleton<GameLogicMgr>.Instance.res.GetPrefab("Shape Regeneration Fx");
			GameObject regGo = Instantiate(regPrefab) as GameObject;
			Transform regTrans = regGo.transform;
			regTrans.parent = fxContainer;
			regTrans.localPosition = Vector3.zero;
			regTrans.localRotation = Quaternion.identity;

			regFx = regGo.GetComponent<ShapeRegeneraionFx>();
		}

		regFx.Play(point1, point2);
	}
}
