using UnityEngine;

namespace MCShape
{
    // A mesh-outline vertex. A class, not a struct: MCHelper.Indexify rewrites index on the list's
    // elements, and edges holding the same vertex must see the new index.
    public class MCVertex
    {
        public Vector3 pos;
        public int index;

        public MCVertex(Vector3 pos)
        {
            this.pos = pos;
        }
    }
}
