using UnityEngine;

namespace MCShape
{
    // The result of cutting one layer: the removed vertices are the circular range
    // cutStartIndex..cutEndIndex (inclusive), and p1/p2 are where the cut crosses the outline.
    // The indices start at -1 (no range), so a failed layer leaves its vertices alone.
    public class LayerCutInfo
    {
        public bool valid;
        public bool cutSuccess;
        public bool mainShapeTangled;
        public int cutStartIndex = -1;
        public int cutEndIndex = -1;
        public miraTo.IntersectionPoint p1;
        public miraTo.IntersectionPoint p2;
        public Vector3 actualCutPointUsed1;
        public Vector3 actualCutPointUsed2;
        public bool addChildIntersection1;
        public bool addChildIntersection2;
    }
}
