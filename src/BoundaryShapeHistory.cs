/*
 * Keeps two undo stacks for a sliced boundary: snapshots of outline plus mesh, whose first entry
 * is a permanent base state, and records of removed pieces. Stepping back pops the newest entry
 * from either stack and hands back the state to restore.
 */
using UnityEngine;
using System.Collections.Generic;
using miraTo;

public class BoundaryShapeHistory {
	/// <summary>
	/// Counts only the states added after the base entry, so a fresh history reports 0.
	/// </summary>
	public int shapeHistoryCount {
		get {
			return boundaryShapeHistory.Count - 1;
		}
	}

	public int removedShapeHistoryCount {
		get {
			return removedShapeHistory.Count;
		}
	}

	private List<BoundaryShapeState> boundaryShapeHistory = new List<BoundaryShapeState>(20);
	private List<RemovedShapeState> removedShapeHistory = new List<RemovedShapeState>(20);

	public BoundaryShapeHistory(ShapePoint[] shapePoints, MeshCreator.MeshSnapShot meshSnapShot) {
		boundaryShapeHistory.Add(new BoundaryShapeState(shapePoints, meshSnapShot));
	}

	public void AddBoundaryShapeHistory(ShapePoint[] shapePoints, MeshCreator.MeshSnapShot meshSnapShot) {
		boundaryShapeHistory.Add(new BoundaryShapeState(shapePoints, meshSnapShot));
	}

	public void AddRemovedShapeHistory(ShapePoint[] shapePoints, Vector2 slashPoint1, Vector2 slashPoint2, bool firstShapeRemaining, bool firstShapeIsToTheRightOfCut) {
		removedShapeHistory.Add(new RemovedShapeState(shapePoints, slashPoint1, slashPoint2, firstShapeRemaining, firstShapeIsToTheRightOfCut));
	}

	/// <summary>
	/// Returns the entry below the newest and drops the newest, so with three entries entry 1 comes
	/// back and two remain; with only the base left it returns false.
	/// </summary>
	public bool BackInShapeHistory(out BoundaryShapeState shapeState) {
		int count = boundaryShapeHistory.Count;
		if (count == 1) {
			shapeState = default(BoundaryShapeState);
			return false;
		}
		shapeState = boundaryShapeHistory[count - 2];
		boundaryShapeHistory.RemoveAt(count - 1);
		return true;
	}

	public bool BackInRemovedShapeHistory(out RemovedShapeState shapeState) {
		int count = removedShapeHistory.Count;
		if (count == 0) {
			shapeState = default(RemovedShapeState);
			return false;
		}
		shapeState = removedShapeHistory[count - 1];
		removedShapeHistory.RemoveAt(count - 1);
		return true;
	}

	public void Reset() {
		// Keeps entry 0, the base state, and drops all later ones.
		boundaryShapeHistory.RemoveRange(1, boundaryShapeHistory.Count - 1);
		removedShapeHistory.Clear();
	}
}

public struct BoundaryShapeState {
	public ShapePoint[] shapePoints;
	public MeshCreator.MeshSnapShot meshSnapShot;

	public BoundaryShapeState(ShapePoint[] shapePoints, MeshCreator.MeshSnapShot meshSnapShot) {
		// The array is cloned so that replacing elements in the caller's array leaves the stored
		// state unchanged; null stays null.
		this.shapePoints  = shapePoints == null ? null : (ShapePoint[]) shapePoints.Clone();
		this.meshSnapShot = meshSnapShot;
	}
}
