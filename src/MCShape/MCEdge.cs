using UnityEngine;

namespace MCShape
{
    // A side edge of the mesh: v1 is the back-layer vertex and v2 the front-layer vertex above it.
    // A class, so edges held in several lists are the same object (IndexOf, Remove, isCut writes).
    public class MCEdge
    {
        public MCVertex v1;
        public MCVertex v2;

        // A cut edge's side quad goes to the Cut submesh.
        public bool isCut { get; set; }

        public MCEdge(MCVertex v1, MCVertex v2)
        {
            this.v1 = v1;
            this.v2 = v2;
        }

        public MCEdge(MCVertex v1, MCVertex v2, bool isCut)
        {
            this.v1 = v1;
            this.v2 = v2;
            this.isCut = isCut;
        }

        public MCVertex GetVertex(bool isBack)
        {
            return isBack ? v1 : v2;
        }

        // A new edge with the back (isBack) or front vertex replaced; isCut is kept.
        public MCEdge CopyWithChangedVertex(bool isBack, MCVertex v)
        {
            return isBack ? new MCEdge(v, v2, isCut) : new MCEdge(v1, v, isCut);
        }
    }
}
