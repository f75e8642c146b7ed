/*
 * A decoration on a boundary shape that a slash can split and a kick can throw off. Init takes the
 * ShatterTool, MeshFilter and MeshRenderer of the first part. Slice tests a circle around the
 * object's position against the slash, keeps one hull and spawns an object for the other. Kick
 * detaches every part and gives each one physics and a Remover.
 */
using UnityEngine;
using System.Collections.Generic;
using miraTo;
using ShatterToolkit;

public class DecorativeObject : ObjectOnShape {
	public float radius = 0.1f;
	
	private DecorativeObjectStatus _status;
	
	public DecorativeObjectStatus status {
		get {
			return _status;
		}
	}
	
	private ShatterTool shatter;
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	
	public ObjectOnShape Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, Quaternion rotation) {
		base.Init(controller, shape, parent, position, rotation, false);
		shatter = _parts[0].GetComponent<ShatterTool>();
		meshFilter = _parts[0].GetComponent<MeshFilter>();
		meshRenderer = _parts[0].GetComponent<MeshRenderer>();
		return this;
	}
	
	public bool CollidesSegment(Vector2 point1, Vector2 point2) {
		return iMath.CircleCollidesSegment(transform.position, radius, point1, point2);
	}

	/// <summary>
	/// Returns true whenever the segment touches the circle, even if the split yields fewer than
	/// two hulls; removedShape is then null.
	/// </summary>
	public bool Slice(Vector2 point1, Vector2 point2, Plane[] slicePlanes, out GameObject removedShape) {
		removedShape = null;
		
		bool result = CollidesSegment(point1, point2);
		if (result) {
			IList<IHull> hulls;
			shatter.Split(slicePlanes, out hulls);
			if (hulls.Count > 1) {
				IHull hull1 = hulls[0];
				IHull hull2 = hulls[1];
				Mesh mesh1 = hull1.GetMesh();
				Mesh mesh2 = hull2.GetMesh();
				
				// Hull 0 stays on this part, and the ShatterTool is handed the same hull so its
				// hull matches the displayed mesh.
				meshFilter.sharedMesh = mesh1;
				shatter.SetNewHull(hull1);
				
				// Hull 1 becomes a separate object that copies this transform's position, local
				// scale and local rotation, as well as its layer and materials.
				removedShape = new GameObject("Decorative_Removed");
				removedShape.layer = gameObject.layer;
				Transform removedShapeTransform = removedShape.transform;
				removedShapeTransform.position = transform.position;
				removedShapeTransform.localScale = transform.localScale;
				removedShapeTransform.localRotation = transform.localRotation;
				MeshFilter removedShapeMeshFilter = removedShape.AddComponent<MeshFilter>();
				removedShapeMeshFilter.sharedMesh = mesh2;
				MeshRenderer removedShapeMeshRenderer = removedShape.AddComponent<MeshRenderer>();
				removedShapeMeshRenderer.sharedMaterials = meshRenderer.sharedMaterials;
			}
		}
		return result;
	}
	
	public virtual void Kick(Vector3 force, Vector3 torque) {
		// Runs only once, because after the first kick the status is no longer Normal.
		if (_status == DecorativeObjectStatus.Normal) {
			_status = DecorativeObjectStatus.Kicked;
			
			Detach();
			enabled = false;
			
			if (shadow != null)
				shadow.SetActive(false);
			
			GameObject go = null;
			GameObject partGo = null;
			Vector3 _force, _torque;
			
			for (int i=0; i<parts.Length; i++) {
				go      = parts[i];
				
				// Part 0 moves with the root object under the unscaled force; each other part gets
				// its own body, and its force and torque are scaled by a random factor from 1 to
				// 1.25, so a force of 4 becomes 4 to 5.
				if (i > 0) {
					partGo  = go;
					_force  = force * Random.Range(1f, 1.25f);
					_torque = torque * Random.Range(1f, 1.25f);
				} else {
					partGo  = gameObject;
					_force  = force;
					_torque = torque;
				}
				
				partGo.transform.parent = null;
				
				Rigidbody rigidbody = partGo.GetComponent<Rigidbody>();
				if (rigidbody == null) rigidbody = partGo.AddComponent<Rigidbody>();
				
				rigidbody.AddForce(_force, ForceMode.Impulse);
				rigidbody.AddTorque(_torque, ForceMode.Impulse);
				
				Remover remover = partGo.AddComponent<Remover>();
				// Each Remover gets its part as model, so that part is destroyed when the
				// Remover's object leaves view.
				remover.model = go;
			}
		}
	}

	public void Detach() {
		if (_boundaryShape != null) {
			_boundaryShape.DetachObject(this);
		}
	}
}
