/*
 * Holds the two point arrays of one cut, plus whether it was clockwise.
 */
using UnityEngine;
using miraTo;

public class SliceInfo
{
    public bool isCWCut;
    public ShapePoint[] part1;
    public ShapePoint[] part2;
    public void SwapPart()
    {
        Utils.Swap(ref part1, ref part2);
    }

    public void Clear()
    {
    } 
}
