/*
 * A shape point holding a 2D position and a point type. Write stores the position through
 * CBinaryEx and then the type as an Int32. Read must consume the same fields in the same order to
 * round-trip.
 */
using System;
using UnityEngine;
using System.IO;
using miraTo;

[Serializable]
public class LevelShapePointData
{
    public Vector2 point;
    public ShapePointType type;

    /// <summary>
    /// Leaves point at (0,0) and type at the enum's default value.
    /// </summary>
    public LevelShapePointData()
    {

    }

    public LevelShapePointData(Vector2 aPoint)
    {
        point = aPoint;
        type = ShapePointType.Normal;
    }

    public LevelShapePointData(Vector2 aPoint, ShapePointType aType)
    {
        point = aPoint;
        type = aType;
    }

    public LevelShapePointData Clone()
    {
        return new LevelShapePointData(point, type);
    }

    public void Write(BinaryWriter bw)
    {
        CBinaryEx.WriteVec2(bw, point);
        bw.Write((int) type);
    }

    public void Read(BinaryReader br)
    {
        point = CBinaryEx.ReadVec2(br);
        type = (ShapePointType) br.ReadInt32();

    }
}
