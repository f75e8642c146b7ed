/*
 * A decal attached to a boundary shape; once kicked it leaves its parent and shape, gains a
 * Rigidbody, is flung by impulse force and torque, and is removed once out of view. DecalData
 * holds its name and texture file names.
 */
using UnityEngine;
using System.Xml;

public class Decal : MonoBehaviour {
	private Rigidbody rigidbody;
	
	[System.NonSerialized]
	public BoundaryShape boundaryShape;

	private DecalStatus _status;
	public DecalStatus status {
		get {
			return _status;
		}
	}

	/// <summary>
	/// The base version never collides; subclasses may override it.
	/// </summary>
	public virtual bool CollidesSegment(Vector2 point1, Vector2 point2) {
		return false;
	}

	public virtual void Kick(Vector3 force, Vector3 torque) {
		// Only a Normal decal reacts, so repeated kicks add no further force or components.
		if (_status == DecalStatus.Normal) {
			_status = DecalStatus.Kicked;
			transform.parent = null;
			Deatch();
			gameObject.AddComponent<Remover>();
			if (this.rigidbody == null)
				this.rigidbody = gameObject.AddComponent<Rigidbody>();
			rigidbody.AddForce(force, ForceMode.Impulse);
			rigidbody.AddTorque(torque, ForceMode.Impulse);
		}
	}
	
	public void Deatch() {
		if (boundaryShape != null) {
			boundaryShape.DetachObject(this);
		}
	}
}

[System.Serializable]
public class DecalData {
	public string name;
	public string textureFilename;
	public string normalFilename;
	public Vector2 size;

	public DecalData(string aName, string aFilename) {
		this.name = aName;
		this.textureFilename = aFilename;
	}
	
	/// <summary>
	/// Reads the name, tex and nor child elements; other elements are ignored and size stays zero.
	/// </summary>
	public DecalData(XmlNodeList xmlNodes) {
		foreach(XmlNode xmlNode in xmlNodes) {
			switch(xmlNode.Name) {
			case "name":
				this.name = xmlNode.InnerText;
				break;
			case "tex":
				this.textureFilename = xmlNode.InnerText;
				break;
			case "nor":
				this.normalFilename = xmlNode.InnerText;
				break;
			}
		}
	}
}
