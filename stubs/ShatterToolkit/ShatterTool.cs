// Stand-in for ShatterToolkit.ShatterTool, IHull and helper components (ShatterToolkit plug-in, locally extended): real plane splits; Shatter replaces the object by its pieces.
using System.Collections.Generic;
using UnityEngine;

namespace ShatterToolkit
{
    public interface IHull
    {
        Mesh GetMesh();
    }

    public class ShatterTool : MonoBehaviour
    {
        public int Cuts = 2;
        public int GenerationLimit = 3;
        /// <summary>
        /// FillCut is never read in this stub, so every cut stays open, while in ShatterToolkit it
        /// makes the split fill each cut face.
        /// </summary>
        public bool FillCut = true;
        public bool SendPreSplitMessage;
        public bool SendPostSplitMessage;
        [SerializeField] int m_Generation = 1;
        [System.NonSerialized] IHull m_Hull;

        public void SetNewHull(IHull hull) { m_Hull = hull; }

        // Each plane (world space) splits every hull so far; the part on the plane normal's side comes first.
        public void Split(Plane[] planes, out IList<IHull> hulls)
        {
            var list = new List<MeshHull>();
            var filter = GetComponent<MeshFilter>();
            var start = filter != null && filter.sharedMesh != null ? new MeshHull(filter.sharedMesh) : null;
            if (start != null && !start.IsEmpty) list.Add(start);
            foreach (var plane in planes)
            {
                Vector3 point = transform.InverseTransformPoint(-plane.normal * plane.distance);
                Vector3 n = plane.normal;
                Vector3 localNormal = new Vector3(Vector3.Dot(transform.TransformVector(Vector3.right), n),
                                                  Vector3.Dot(transform.TransformVector(Vector3.up), n),
                                                  Vector3.Dot(transform.TransformVector(Vector3.forward), n));
                var next = new List<MeshHull>();
                foreach (var hull in list)
                {
                    MeshHull a, b;
                    hull.Split(point, localNormal, out a, out b);
                    if (!a.IsEmpty) next.Add(a);
                    if (!b.IsEmpty) next.Add(b);
                }
                list = next;
            }
            hulls = list.ConvertAll(h => (IHull)h);
        }

        // Cuts random planes through the point; each piece is a copy of this object with one hull's mesh, at the
        // scene root, one generation further. The object itself is destroyed.
        public void Shatter(Vector3 point)
        {
            if (m_Generation >= GenerationLimit) return;
            var planes = new Plane[Cuts];
            for (int i = 0; i < Cuts; i++)
            {
                Vector3 dir = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                planes[i] = new Plane(dir.sqrMagnitude > 1e-6f ? dir.normalized : Vector3.up, point);
            }
            if (SendPreSplitMessage) SendMessage("PreSplit", planes, SendMessageOptions.DontRequireReceiver);
            IList<IHull> hulls;
            Split(planes, out hulls);
            var pieces = new GameObject[hulls.Count];
            for (int i = 0; i < hulls.Count; i++)
            {
                GameObject piece = Instantiate(gameObject);
                piece.transform.position = transform.position;
                piece.transform.rotation = transform.rotation;
                piece.transform.localScale = transform.lossyScale;
                var filter = piece.GetComponent<MeshFilter>();
                if (filter != null) filter.sharedMesh = hulls[i].GetMesh();
                var tool = piece.GetComponent<ShatterTool>();
                tool.m_Generation = m_Generation + 1;
                tool.m_Hull = hulls[i];
                pieces[i] = piece;
            }
            if (SendPostSplitMessage) SendMessage("PostSplit", pieces, SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject);
        }
    }

    public class TargetUvMapper : MonoBehaviour { }
}

namespace ShatterToolkit.Helpers
{
    public class HierarchyHandler : MonoBehaviour { }
}
