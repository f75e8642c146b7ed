using System.IO;
using UnityEngine;

// Binary helpers for level data: a Vector2 is stored as two float32 values, x then y.
public static class CBinaryEx
{
    public static void WriteVec2(this BinaryWriter bw, Vector2 v)
    {
        bw.Write(v.x);
        bw.Write(v.y);
    }

    public static Vector2 ReadVec2(this BinaryReader br)
    {
        float x = br.ReadSingle();
        float y = br.ReadSingle();
        return new Vector2(x, y);
    }
}
