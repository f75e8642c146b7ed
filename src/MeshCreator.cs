/*
 * Builds and slices an extruded polygon mesh on the attached MeshFilter. Init turns an outline
 * into a back layer at its own depth and an inset front layer at -height, and side edge i joins
 * vertex i of each layer. BuildFacesOverVertices then triangulates both caps, adds one quad per
 * side edge, splits the triangles into Bottom, Top and Cut submeshes and computes UVs. Cut runs
 * MeshCreatorHelper.Slice on each layer, rewires the side edges through HandleEdges, keeps the
 * remaining outline in the main lists and stores the removed piece in the cp_ lists, which a
 * second MeshCreator turns into its own mesh through Create(MeshCreator). Cut2 does the same
 * rebuild from a ready SliceInfo, and DoesAllowCut runs the slice only as a test. Indexify
 * refreshes vertex index fields before range tests, and UV bounds stay cached between rebuilds
 * until a cut clears them.
 */
using ShatterToolkit;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MeshCreator : MonoBehaviour
{
    /// <summary>
    /// Material slot for a submesh; materialTypes records which of these each built submesh uses.
    /// </summary>
    public enum MCMaterialType
    {
        Bottom = 0,
        Top = 1,
        Cut = 2
    };

    /// <summary>
    /// Inputs for one HandleLayer call: the primary cut segment, a backup segment that is retried
    /// when the primary slice fails outside an initial test, the layer depth z (0 for the back
    /// layer, -height for the front) and the two side flags passed on to MeshCreatorHelper.Slice.
    /// </summary>
    public struct HandleLayerData
    {
        public Vector3 cutPointOne;
        public Vector3 cutPointTwo;
        public Vector3 backupCutPointOne;
        public Vector3 backupCutPointTwo;
        public float z;
        public bool usingFirstShape;
        public bool firstShapeIsToTheRightOfCut;

        public HandleLayerData(Vector3 _cutPointOne, Vector3 _cutPointTwo, Vector3 _backupCutPointOne, Vector3 _backupCutPointTwo, float _z, bool _usingFirstShape, bool _firstShapeIsToTheRightOfCut)
        {
            cutPointOne = _cutPointOne;
            cutPointTwo = _cutPointTwo;
            backupCutPointOne = _backupCutPointOne;
            backupCutPointTwo = _backupCutPointTwo;
            z = _z;
            usingFirstShape = _usingFirstShape;
            firstShapeIsToTheRightOfCut = _firstShapeIsToTheRightOfCut;
        }
    }

    /// <summary>
    /// Source of height, frontInset, uvModel and textureSzie; Init and SetUV read it, so it must be
    /// assigned before either runs.
    /// </summary>
    public MeshCreatorSettings settings;
    /// <summary>
    /// Copied from settings only in Init; Cut, Cut2 and DoesAllowCut use these copies, and
    /// Create(MeshCreator) does not set them.
    /// </summary>
    protected float height;
    protected float frontInset;

    /// <summary>
    /// Outlines of the back cap and the inset front cap; Init and Cut2 fill them in step, so index
    /// i of one layer pairs with index i of the other through subEdges[i].
    /// </summary>
    public List<MCShape.MCVertex> backVertices;
    public List<MCShape.MCVertex> frontVertices;
    /// <summary>
    /// While false, every rebuild recomputes maxZ from the new mesh bounds.
    /// </summary>
    private bool textureOffsetSet;
    /// <summary>
    /// maxZ is set to minZ plus the mesh depth and drives the side-face UV shift in
    /// BuildFacesOverVertices.
    /// </summary>
    public float minZ;
    public float maxZ;
    public Vector3[] debugDrawVertices;
    public float cutSlope = 0.75f;
    /// <summary>
    /// One entry per submesh, in submesh order, rebuilt by each BuildFacesOverVertices.
    /// </summary>
    public List<MeshCreator.MCMaterialType> materialTypes = new List<MeshCreator.MCMaterialType>(3);
    /// <summary>
    /// Side edges, each joining a back vertex (v1) to a front vertex (v2); edge i and edge i+1
    /// bound one side quad, and isCut on edge i sends that quad to the Cut submesh.
    /// </summary>
    public List<MCShape.MCEdge> subEdges = new List<MCShape.MCEdge>(10);

    /// <summary>
    /// The piece removed by the last Cut or Cut2, in the same back, front and edge layout;
    /// Create(MeshCreator) on another creator takes these lists as its own.
    /// </summary>
    public List<MCShape.MCVertex> cp_backVertices = new List<MCShape.MCVertex>();
    public List<MCShape.MCVertex> cp_frontVertices = new List<MCShape.MCVertex>();
    public List<MCShape.MCEdge> cp_subEdges = new List<MCShape.MCEdge>();

    /// <summary>
    /// Set once UV bounds exist (measured in UVSetup or copied by SetBounds); later rebuilds reuse
    /// the cached bounds so texture placement stays put, and Cut and Cut2 clear it to force new
    /// ones.
    /// </summary>
    bool hasBounds;
    /// <summary>
    /// xy bounds used for UVs of the back cap, the front cap and each side quad, subBounds[i]
    /// belonging to quad i.
    /// </summary>
    [NonSerialized]
    public Bounds bottomBounds;
    [NonSerialized]
    public Bounds topBounds;
    [NonSerialized]
    public List<Bounds> subBounds = new List<Bounds>(8);

    /// <summary>
    /// Holds the back list (subVertices), the front list (supperVertices) and the side edges; cp_
    /// lists and UV bounds are not part of it.
    /// </summary>
    public class MeshSnapShot
    {
        public List<MCShape.MCVertex> subVertices;
        public List<MCShape.MCEdge> subEdges;
        public List<MCShape.MCVertex> supperVertices;
    }
    /// <summary>
    /// New lists are made so later Add, Remove or Clear on this creator's lists leave the snapshot
    /// unchanged.
    /// </summary>
    public MeshSnapShot GetSnapShot()
    {
        return new MeshSnapShot
        {
            subVertices = new List<MCShape.MCVertex>(backVertices),
            supperVertices = new List<MCShape.MCVertex>(frontVertices),
            subEdges = new List<MCShape.MCEdge>(subEdges),
        };
    }
    /// <summary>
    /// Copies the lists again so one snapshot can be loaded more than once; hasBounds is untouched,
    /// so the rebuild maps UVs with the bounds already cached.
    /// </summary>
    public void LoadSnapShot(MeshSnapShot snapShot, bool render = true)
    {
        backVertices = new List<MCShape.MCVertex>(snapShot.subVertices);
        frontVertices = new List<MCShape.MCVertex>(snapShot.supperVertices);
        subEdges = new List<MCShape.MCEdge>(snapShot.subEdges);
        if (render)
        {
            BuildFacesOverVertices();
        }
    }

    /// <summary>
    /// The UV loop in BuildFacesOverVertices adds the same fixed 0.5 plus extraTextureOffset that
    /// totalTextureOffset reports.
    /// </summary>
    private Vector2 baseTextureOffset = new Vector2(0.5f, 0.5f);
    private Vector2 extraTextureOffset = new Vector2(0.0f, 0.0f);
    public Vector2 totalTextureOffset
    {
        get
        {
            return extraTextureOffset + baseTextureOffset;
        }
    }

    /// <summary>
    /// True when the z part of (v3 - v2) x (v1 - v2) is positive, i.e. turning from v3's direction
    /// to v1's around v2 goes counterclockwise in the xy plane.
    /// </summary>
    private bool IsReflexAngle(Vector3 v1, Vector3 v2, Vector3 v3)
    {

        return Vector3.Cross((v3 - v2), (v1 - v2)).z > 0f;
    }
    /// <summary>
    /// Each input point stays as a back vertex, and its front partner is the point scaled by
    /// frontInset about the origin with z forced to -height: (2, 1, 0) with frontInset 0.9 and
    /// height 0.5 gives (1.8, 0.9, -0.5). Each pair gets one side edge, then the mesh is built.
    /// </summary>
    public void Init(Vector3[] baseVertices)
    {
        height = settings.height;
        frontInset = settings.frontInset;
        int vC = baseVertices.Length;
        subEdges = new List<MCShape.MCEdge>(vC);
        backVertices = new List<MCShape.MCVertex>(vC);
        frontVertices = new List<MCShape.MCVertex>(vC);

        for (int i = 0; i < baseVertices.Length; i++)
        {
            var v = baseVertices[i];
            var v1 = new MCShape.MCVertex(v);
            backVertices.Add(v1);

            v *= frontInset;
            v.z = -height;
            var v2 = new MCShape.MCVertex(v);
            frontVertices.Add(v2);
            subEdges.Add(new MCShape.MCEdge(v1, v2));
        }

        BuildFacesOverVertices();
    }
    private void BuildFacesOverVertices()
    {
        // Assigning null and then reading MeshFilter.mesh makes Unity create a new empty mesh, so
        // nothing from the previous build carries over.
        MeshFilter filter = GetComponent<MeshFilter>();
        filter.mesh = null;
        Mesh mesh = filter.mesh;

        List<int> indi = new List<int>();

        //Back
        MCShape.Meshling backM;
        Vector3[] backVerts3D = MCShape.MCHelper.ConvertToVectorArray(backVertices);
        indi.Clear();
        // Back constraint pairs run backwards with wraparound; for 4 vertices they are (3,2),
        // (2,1), (1,0), (0,3).
        for (int i = backVertices.Count - 1; i >= 0; i--)
        {
            indi.Add(i);
            if (i - 1 < 0)
                indi.Add(backVertices.Count - 1);
            else
                indi.Add(i - 1);
        }
        Triangulator backTriangulation = new Triangulator(backVerts3D, indi, new Vector3(0, 0, 1));
        // Only the inverse fill is used for the back cap; its indices point straight into the
        // first backVertices.Count vertices, which holds because the back vertices start the
        // combined meshling.
        backTriangulation.Fill(out int[] backFillTriangles, out int[] backFillInverseTriangles, out int[] backConstrainedTriangles);
        Vector3[] backNormals = new Vector3[backVertices.Count];
        for (int i = 0; i < backVertices.Count; i++)
        {
            // Back normals start at -z and front ones at +z; every normal is negated after
            // assembly, so the back cap ends facing +z and the front cap -z.
            backNormals[i] = new Vector3(0, 0, -1);
        }
        backM = new MCShape.Meshling(MCShape.MCHelper.ConvertToVectorArray(backVertices), null, backNormals);
        //Front
        int[] frontFillInverseTriangles = null;
        Vector3[] frontVerts3D = null;
        Vector3[][] subVertices = null;
        if (frontVertices != null)
        {
            frontVerts3D = MCShape.MCHelper.ConvertToVectorArray(frontVertices);
            indi.Clear();
            // Front constraint pairs run forwards, e.g. (0,1), (1,2), (2,3), (3,0) for 4 vertices,
            // opposite to the back order, and the triangulation normal is flipped to match.
            for (int i = 0; i < frontVerts3D.Length; i++)
            {
                indi.Add(i);
                if (i + 1 == frontVerts3D.Length)
                    indi.Add(0);
                else
                    indi.Add(i + 1);
            }
            Triangulator frontTriangulator = new Triangulator(frontVerts3D, indi, new Vector3(0, 0, -1));
            frontTriangulator.Fill(out int[] frontFillTriangles, out frontFillInverseTriangles, out int[] frontConstrainedTriangles);
            Vector3[] frontNormals = new Vector3[frontVertices.Count];

            for (int i = 0; i < frontVertices.Count; i++)
            {
                frontNormals[i] = new Vector3(0, 0, 1);
            }
            // The front cap's inverse fill is passed as the meshling's triangles, so it ends up in
            // the Top submesh.
            backM = MCShape.MCHelper.AppendMeshling(backM, new MCShape.Meshling(MCShape.MCHelper.ConvertToVectorArray(frontVertices), frontFillInverseTriangles, frontNormals, null));
        }
        if (subEdges != null)
        {
            subVertices = new Vector3[subEdges.Count][];
            for (int i = 0; i < subEdges.Count; i++)
            {
                MCShape.MCEdge edge = subEdges[i];
                // Quad i spans edge i and the next edge, wrapping to edge 0 after the last, so n
                // side edges give n quads of four fresh vertices: back of edge i, back of edge
                // i+1, front of edge i+1, front of edge i.
                MCShape.MCEdge nextEdge = subEdges[(i + 1) % subEdges.Count];

                Vector3[] verts = new Vector3[]{

                    edge.v1.pos,
                    nextEdge.v1.pos,
                   
                    nextEdge.v2.pos,
                    edge.v2.pos
                };

                MCShape.MCHelper.MakeQuad(out var quadIndices, out var quadNormals, verts);

                MCShape.Meshling m;
                // A cut edge puts its quad indices in the meshling's last slot, read back as
                // subMeshTriangles for the Cut submesh; other quads join the front cap in the Top
                // submesh.
                if (edge.isCut)
                {
                    m = new MCShape.Meshling(verts, null, quadNormals, quadIndices);
                }
                else
                {
                    m = new MCShape.Meshling(verts, quadIndices, quadNormals, null);
                }

                backM = MCShape.MCHelper.AppendMeshling(backM, m);
                // Kept per quad, in the order the quads were appended, so UVSetup can give each
                // side face its own bounds.
                subVertices[i] = verts;
            }
        }
        // Flips every normal, side quads from MakeQuad included, so all faces turn the other way
        // together.
        for (int i = 0; i < backM.normals.Length; i++)
        {
            backM.normals[i] = -backM.normals[i];
        }


        mesh.vertices = backM.vertices;
        mesh.normals = backM.normals;

        //submesh index 
        int submeshIndex = 0;
        bool hasTangent = false, hasRear = false, hasCut = false;
        int subMeshCount = 0;
        // Only non-empty groups become submeshes, and materialTypes grows in the same order they
        // are set, so materialTypes[k] names submesh k; with no cut edges the result is two
        // submeshes and [Bottom, Top].
        materialTypes.Clear();
        if ((backFillInverseTriangles?.Length ?? 0) != 0)
        {
            hasTangent = true;
            subMeshCount++;
            materialTypes.Add(MCMaterialType.Bottom);
        }
        if ((backM.triangles?.Length ?? 0) != 0)
        {
            hasRear = true;
            subMeshCount++;
            materialTypes.Add(MCMaterialType.Top);
        }
        if ((backM.subMeshTriangles?.Length ?? 0) != 0)
        {
            hasCut = true;
            subMeshCount++;
            materialTypes.Add(MCMaterialType.Cut);
        }
        mesh.subMeshCount = subMeshCount;
        if (hasTangent)
        {
            mesh.SetTriangles(backFillInverseTriangles, submeshIndex++);
        }
        if (hasRear)
        {


            mesh.SetTriangles(backM.triangles, submeshIndex++);
        }
        if (hasCut)
        {

            mesh.SetTriangles(backM.subMeshTriangles, submeshIndex++);
        }

        int vertCount = mesh.vertices.Length;

        Vector2[] uvs = new Vector2[vertCount];

        if (!textureOffsetSet)
        {
            // maxZ becomes minZ plus the depth of the new mesh; with minZ 0 and height 0.5 it is
            // 0.5.
            mesh.RecalculateBounds();
            maxZ = minZ + mesh.bounds.size.z;

        }

        Vector3[] vertices = mesh.vertices;
        for (int i = 0; i < vertCount; i++)
        {

            Vector2 uv = vertices[i];

            #region LineSymmetric

            // Side vertices move in xy along their face normal by twice the gap between maxZ and
            // their own depth; cap normals have only a z part, so after zeroing z they normalize
            // to zero and cap vertices do not move. With maxZ 0.5, a front vertex at z -0.5 gets
            // thickness 0, while a back vertex at z 0 gets 0.5 and moves 1 unit against its
            // normal.
            float mirrorUVThickness = maxZ - Mathf.Abs(backM.vertices[i].z);

            Vector3 normal = backM.normals[i];
            normal.z = 0;

            normal = normal.normalized * mirrorUVThickness * -2;
            uv.x += normal.x;
            uv.y += normal.y;
            #endregion

            uv.x += 0.5f + extraTextureOffset.x;

            uv.y += 0.5f + extraTextureOffset.y;

            uvs[i] = uv;
        }

        // UVSetup then writes planar UVs over the back, front and side ranges it is given,
        // replacing the values just computed for those vertices.
        UVSetup(uvs, backVerts3D, frontVerts3D, subVertices);


        mesh.uv = uvs;
    }

    /// <summary>
    /// Walks the combined vertex array in build order (back cap, front cap, then four vertices per
    /// side quad), advancing startIndex by each block's size. The first pass measures and stores
    /// bounds per block; later passes map each block with the stored bounds.
    /// </summary>
    void UVSetup(Vector2[] uvs, Vector3[] backVerts, Vector3[] frontVerts, Vector3[][] subVerts)
    {
        if (!hasBounds)
        {
            hasBounds = true;

            int startIndex = 0;
            SetUV(uvs, startIndex, backVerts, backVerts.Length, out bottomBounds);
            startIndex += backVerts.Length;

            if (frontVerts != null)
            {
                SetUV(uvs, startIndex, frontVerts, frontVerts.Length, out topBounds);
                startIndex += frontVerts.Length;
            }

            if (subVerts != null)
            {
                int subVertCount = subVerts.GetLength(0);
                subBounds.Clear();
                for (int i = 0; i < subVertCount; i++)
                {
                    Vector3[] vertices = subVerts[i];
                    SetUV(uvs, startIndex, vertices, vertices.Length, out var subBound);
                    subBounds.Add(subBound);
                    startIndex += vertices.Length;
                }
            }
        }
        else
        {
            int startIndex = 0;
            SetUV(uvs, startIndex, backVerts, backVerts.Length, bottomBounds);
            startIndex += backVerts.Length;

            if (frontVerts != null)
            {
                SetUV(uvs, startIndex, frontVerts, frontVerts.Length, topBounds);
                startIndex += frontVerts.Length;
            }

            if (subVerts != null)
            {
                int subVertCount = subVerts.GetLength(0);
                // Bounds pair with quads by position and the loop stops at the shorter list, so
                // quads added since the bounds were stored keep the UVs from the earlier loop.
                for (int i = 0, ii = subBounds.Count; i < subVertCount && i < ii; i++)
                {
                    Vector3[] vertices = subVerts[i];
                    SetUV(uvs, startIndex, vertices, vertices.Length, subBounds[i]);
                    startIndex += vertices.Length;
                }
            }
        }
    }

    /// <summary>
    /// verts must hold at least one point because the box starts at verts[0]; each point is passed
    /// as a Vector2 and so is encapsulated at z 0, and only x and y of the box are used later.
    /// </summary>
    void SetUV(Vector2[] uvs, int beginIdx, Vector3[] verts, int length, out Bounds b)
    {
        Bounds bounds = new Bounds(verts[0], new Vector3(0f, 0f, 0f));
        for (int i = 0; i < length; i++)
        {
            Vector2 v = verts[i];
            bounds.Encapsulate(v);
        }

        b = bounds;
        SetUV(uvs, beginIdx, verts, length, b);
    }

    /// <summary>
    /// Maps each point to ((x - min.x) / size.x, (y - min.y) / size.y) of the given box.
    /// </summary>
    void SetUV(Vector2[] uvs, int beginIdx, Vector3[] verts, int length, Bounds bounds)
    {
        MeshCreatorSettings.enUVMode uvModel = settings.uvModel;
        if (uvModel == MeshCreatorSettings.enUVMode.GreaterOrEqualHeight)
        {
            // GreaterOrEqualHeight replaces the box with one centred on the origin that keeps the
            // texture's aspect and grows just enough to cover the block, never below one slice.
            // textureSzie (200, 100) gives a slice of (2, 1); a 3 x 1.5 block gives ratios 1.5 and
            // 1.5, so the box is 3 x 1.5 from (-1.5, -0.75), and a point at the origin maps to
            // (0.5, 0.5).
            float minSize = 1;
            Vector2 sliceSize = settings.textureSzie * 0.01f;

            minSize = Mathf.Max(minSize, bounds.size.x / sliceSize.x);
            minSize = Mathf.Max(minSize, bounds.size.y / sliceSize.y);

            bounds = new Bounds(Vector3.zero, sliceSize * minSize);
        }

        for (int i = 0; i < length; i++)
        {
            Vector2 v = verts[i];

            v.x = (v.x - bounds.min.x) / bounds.size.x;
            v.y = (v.y - bounds.min.y) / bounds.size.y;

            uvs[beginIdx + i] = v;
        }
    }

    /// <summary>
    /// Circular neighbours: NextIndex(4, 5) is 0 and PrevIndex(0, 5) is 4.
    /// </summary>
    int NextIndex(int index, int length)
    {
        return (index + 1) % length;
    }

    int PrevIndex(int index, int length)
    {
        int i = index - 1;
        if (i < 0)
        {
            i += length;
        }
        return i;
    }

    /// <summary>
    /// Assumes the point already lies on the line through both points. For the segment (0,0)-(2,0),
    /// (-1,0) gives 1, (1,0) gives 0 and (3,0) gives 2; a point exactly at linePoint1 also gives 1.
    /// </summary>
    public static int PointOnWhichSideOfLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
    {
        Vector3 lineVec = linePoint2 - linePoint1;
        Vector3 pointVec = point - linePoint1;

        float dot = Vector3.Dot(pointVec, lineVec);
        if (dot <= 0f)
        { // point is on side of linePoint1, compared to linePoint2
            return 1;
        }

        if (pointVec.magnitude <= lineVec.magnitude)
        { // point is on the line segment
            return 0;
        }

        // point is not on the line segment and it is on the side of linePoint2
        return 2;
    }

    /// <summary>
    /// lineVec must be unit length, since the raw dot product t is used as the distance along it.
    /// </summary>
    public static Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point)
    {

        //get vector from point on line to point in space
        Vector3 linePointToPoint = point - linePoint;

        float t = Vector3.Dot(linePointToPoint, lineVec);

        return linePoint + lineVec * t;
    }

    /// <summary>
    /// Projects onto the infinite line, then snaps to the nearer end when the projection falls
    /// outside the segment.
    /// </summary>
    public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
    {
        Vector3 v = ProjectPointOnLine(linePoint1, (linePoint2 - linePoint1).normalized, point);

        int side = PointOnWhichSideOfLineSegment(linePoint1, linePoint2, v);

        if (side == 0)
        {
            return v;
        }

        if (side == 1)
        {
            return linePoint1;
        }

        if (side == 2)
        {
            return linePoint2;
        }

        return Vector3.zero;
    }
    /// <summary>
    /// An edge is affected when its back vertex index lies in the back layer's cut range or its
    /// front vertex index lies in the front layer's; both ranges are circular over the indices set
    /// by Indexify.
    /// </summary>
    bool IsEdgeProblem(MCShape.LayerCutInfo lowerCutInfo, MCShape.LayerCutInfo upperCutInfo, MCShape.MCEdge edge)
    {
        return MCShape.MCHelper.CircularContainedInRange(edge.v1.index, lowerCutInfo.cutStartIndex, lowerCutInfo.cutEndIndex) || MCShape.MCHelper.CircularContainedInRange(edge.v2.index, upperCutInfo.cutStartIndex, upperCutInfo.cutEndIndex);
    }

    /// <summary>
    /// Works on a copy of mainEdges and returns it, except when no run of affected edges has a
    /// clear start and end, where mainEdges itself is returned and cp_edges stays null; cp_edges
    /// also stays null when neither layer cut.
    /// </summary>
    List<MCShape.MCEdge> HandleEdges(List<MCShape.MCEdge> mainEdges, MCShape.LayerCutInfo backCutInfo, MCShape.LayerCutInfo frontCutInfo,
        MCShape.MCVertex backCutP1, MCShape.MCVertex backCutP2, MCShape.MCVertex frontCutP1, MCShape.MCVertex frontCutP2, List<MCShape.MCVertex> backVerts, List<MCShape.MCVertex> frontVerts, out List<MCShape.MCEdge> cp_edges)
    {
        List<MCShape.MCEdge> edges = new List<MCShape.MCEdge>(mainEdges);
        List<MCShape.MCEdge> newEdges = new List<MCShape.MCEdge>(2);
        cp_edges = null;

        int idxOfInCircleEdgeFront = -1;
        int idxOfInCircleEdgeBack = -1;

        bool firstNewEdge = true;

        // idxOfInCircleEdgeFront is the first affected edge whose circular predecessor is
        // unaffected, with edge 0 checked against the last edge first; idxOfInCircleEdgeBack below
        // is the last affected edge whose successor is unaffected. For affected edges {2,3,4} out
        // of 6, these are 2 and 4.
        if (IsEdgeProblem(backCutInfo, frontCutInfo, mainEdges[mainEdges.Count - 1]) == false && IsEdgeProblem(backCutInfo, frontCutInfo, mainEdges[0]))
        {
            idxOfInCircleEdgeFront = 0;
        }

        for (int edgeIdx = 1; edgeIdx < mainEdges.Count && idxOfInCircleEdgeFront == -1; ++edgeIdx)
        {
            if (IsEdgeProblem(backCutInfo, frontCutInfo, mainEdges[edgeIdx - 1]) == false && IsEdgeProblem(backCutInfo, frontCutInfo, mainEdges[edgeIdx]))
            {
                idxOfInCircleEdgeFront = edgeIdx;
                break;
            }
        }

        if (IsEdgeProblem(backCutInfo, frontCutInfo, mainEdges[mainEdges.Count - 1]) && IsEdgeProblem(backCutInfo, frontCutInfo,
            mainEdges[0]) == false)
        {
            idxOfInCircleEdgeBack = mainEdges.Count - 1;

        }

        for (int edgeIdx = 0; edgeIdx < mainEdges.Count - 1 && idxOfInCircleEdgeBack == -1; ++edgeIdx)
        {
            if (IsEdgeProblem(backCutInfo, frontCutInfo, mainEdges[edgeIdx + 1]) == false && IsEdgeProblem(backCutInfo, frontCutInfo, mainEdges[edgeIdx]))
            {
                idxOfInCircleEdgeBack = edgeIdx;
                break;
            }
        }

        if (idxOfInCircleEdgeFront == -1 && idxOfInCircleEdgeBack == -1)
        {
            return mainEdges;
        }

        MCShape.MCEdge edgeFront = mainEdges[idxOfInCircleEdgeFront];
        MCShape.MCEdge edgeBack = mainEdges[idxOfInCircleEdgeBack];

        bool backCutSuccess = backCutInfo.cutSuccess;
        bool frontCutSuccess = frontCutInfo.cutSuccess;

        List<MCShape.MCEdge> removedEdges = new List<MCShape.MCEdge>(2);
        bool failedToHandle = false;
        if (backCutSuccess && frontCutSuccess)
        {
            // Walks every edge circularly from the run start. The first edge with both ends in the
            // cut ranges is replaced by two new edges, one joining the P1 cut points and flagged
            // as cut, one joining the P2 points with the old edge's flag; each edge with both ends
            // inside is queued for removal. An edge with one end inside has that end moved to the
            // P1 point before the new edges are made and to the P2 point after.
            for (int edgeIdxRel = 0; edgeIdxRel < mainEdges.Count; ++edgeIdxRel)
            {

                int newEdgeIdx = MCShape.MCHelper.CircularIndexMove(mainEdges, idxOfInCircleEdgeFront, edgeIdxRel);
                MCShape.MCEdge edge = mainEdges[newEdgeIdx];

                bool v1InCircle = MCShape.MCHelper.CircularContainedInRange(edge.v1.index, backCutInfo.cutStartIndex, backCutInfo.cutEndIndex);
                bool v2InCircle = MCShape.MCHelper.CircularContainedInRange(edge.v2.index, frontCutInfo.cutStartIndex, frontCutInfo.cutEndIndex);

                if (v2InCircle && v1InCircle)
                {
                    if (firstNewEdge)
                    {
                        MCShape.MCEdge backEdge = new MCShape.MCEdge(backCutP1, frontCutP1, true);
                        MCShape.MCEdge frontEdge = new MCShape.MCEdge(backCutP2, frontCutP2, edge.isCut);

                        edges.Insert(newEdgeIdx, backEdge);
                        edges.Insert(newEdgeIdx + 1, frontEdge);
                        firstNewEdge = false;
                        newEdges.Add(backEdge);
                        newEdges.Add(frontEdge);
                    }

                    removedEdges.Add(edge);

                }
                else if (v2InCircle)
                {

                    // Positions come from IndexOf because the inserts shift edges away from
                    // mainEdges' indices.
                    int subEdgeIdx = edges.IndexOf(edge);

                    edge = new MCShape.MCEdge(edge.v1,
                        firstNewEdge ? frontCutP1 : frontCutP2, edge.isCut);

                    edges[subEdgeIdx] = edge;
                }
                else if (v1InCircle)
                {

                    int subEdgeIdx = edges.IndexOf(edge);
                    edge = new MCShape.MCEdge(
                        firstNewEdge ? backCutP1 : backCutP2,
                        edge.v2, edge.isCut);
                    edges[subEdgeIdx] = edge;
                }
            }

        }
        else if (backCutSuccess || frontCutSuccess)
        {   //one of them cut successfully.
            // Only one layer cut, so only that layer's vertex of each edge is tested and moved;
            // MCEdge.GetVertex decides which vertex inIsBack selects.
            MCShape.LayerCutInfo cutInfo = backCutSuccess ? backCutInfo : frontCutInfo;
            MCShape.MCVertex cutP1 = backCutSuccess ? backCutP1 : frontCutP1;
            MCShape.MCVertex cutP2 = backCutSuccess ? backCutP2 : frontCutP2;
            bool inIsBack = backCutSuccess;


            List<MCShape.MCEdge> targetEdges = new List<MCShape.MCEdge>(2);
            List<int> idxOfTargetEdges = new List<int>(2);

            for (int edgeIdxRel = 0; edgeIdxRel < mainEdges.Count; ++edgeIdxRel)
            {
                int newIdx = MCShape.MCHelper.CircularIndexMove(mainEdges, idxOfInCircleEdgeFront, edgeIdxRel);
                MCShape.MCEdge edge = mainEdges[newIdx];

                if (MCShape.MCHelper.CircularContainedInRange(edge.GetVertex(inIsBack).index, cutInfo.cutStartIndex, cutInfo.cutEndIndex))
                {
                    targetEdges.Add(edge);
                    idxOfTargetEdges.Add(newIdx);
                }
            }

            // A single affected edge is split in two: the original with its layer vertex moved to
            // cutP1, followed by a copy moved to cutP2.
            if (targetEdges.Count == 1)
            {
                int subEdgeIdx = edges.IndexOf(targetEdges[0]);

                targetEdges[0] = targetEdges[0].CopyWithChangedVertex(inIsBack, cutP1);
                targetEdges[0].isCut = targetEdges[0].isCut;

                edges[subEdgeIdx] = targetEdges[0];
                edges.Insert(subEdgeIdx + 1, targetEdges[0].CopyWithChangedVertex(inIsBack, cutP2));
                newEdges.Add(targetEdges[0]);
            }
            else if (targetEdges.Count >= 2)
            {
                // With several affected edges, the first gets cutP1, the last gets cutP2 and those
                // between are dropped.
                int subEdgeIdx = edges.IndexOf(targetEdges[0]);
                MCShape.MCEdge beginEdge = targetEdges[0];
                beginEdge = targetEdges[0].CopyWithChangedVertex(inIsBack, cutP1);
                beginEdge.isCut = targetEdges[0].isCut;
                edges[subEdgeIdx] = beginEdge;

                subEdgeIdx = edges.IndexOf(targetEdges[targetEdges.Count - 1]);
                MCShape.MCEdge endEdge = targetEdges[targetEdges.Count - 1];
                endEdge = targetEdges[targetEdges.Count - 1].CopyWithChangedVertex(inIsBack, cutP2);
                endEdge.isCut = targetEdges[targetEdges.Count - 1].isCut;
                edges[subEdgeIdx] = endEdge;

                newEdges.Add(beginEdge);
                newEdges.Add(endEdge);

                for (int idx = 1; idx < targetEdges.Count - 1; ++idx)
                {
                    edges.Remove(targetEdges[idx]);
                }
            }

        }
        else
        {
            failedToHandle = true;
        }

        if (!failedToHandle)
        {
            /* add cp_edges */

            cp_edges = new List<MCShape.MCEdge>(removedEdges);

            // The piece's edges are the removed ones followed by the new edges in reverse, so the
            // P2 edge comes before the P1 edge, matching the piece outline Cut builds as the cut
            // range, then P2, then P1.
            for (int idx = newEdges.Count - 1; idx >= 0; --idx)
            {
                cp_edges.Add(newEdges[idx]);
            }
        }

        {
            // Runs in the failed case as well, where removedEdges is empty.
            foreach (MCShape.MCEdge edg in removedEdges)
            {
                edges.Remove(edg);
            }
        }

        return edges;
    }

    /// <summary>
    /// Lengthens the segment by lengthToAdd in total, half at each end: the multiplier is 1 + add /
    /// (2·len), and MultiplyLineSegment yields length (2m - 1)·len. (0,0)-(4,0) with 2 added gives
    /// m = 1.25 and the segment (-1,0)-(5,0).
    /// </summary>
    public static void AddLengthToLineSegment(ref Vector2 point1, ref Vector2 point2, float lengthToAdd)
    {
        float len = Vector2.Distance(point1, point2);
        float multVal = 1.0f + (lengthToAdd / len) * 0.5f;
        MultiplyLineSegment(ref point1, ref point2, multVal);
    }

    public static void AddLengthToLineSegment(ref Vector3 point1, ref Vector3 point2, float lengthToAdd)
    {
        float len = Vector3.Distance(point1, point2);
        float multVal = 1.0f + (lengthToAdd / len) * 0.5f;
        MultiplyLineSegment(ref point1, ref point2, multVal);
    }

    /// <summary>
    /// Scales the segment about its midpoint: each end moves outwards by (multiplier - 1) times the
    /// length, so the new length is (2·multiplier - 1) times the old; with 1.01, (0,0)-(10,0)
    /// becomes (-0.1,0)-(10.1,0).
    /// </summary>
    public static void MultiplyLineSegment(ref Vector3 p1, ref Vector3 p2, float multiplier)
    {
        Vector3 vec = p2 - p1;
        Vector3 newP2 = p1 + (multiplier * vec);
        Vector3 newP1 = p2 + (multiplier * -vec);

        p1 = newP1;
        p2 = newP2;
    }

    public static void MultiplyLineSegment(ref Vector2 p1, ref Vector2 p2, float multiplier)
    {
        Vector2 vec = p2 - p1;
        Vector2 newP2 = p1 + (multiplier * vec);
        Vector2 newP1 = p2 + (multiplier * -vec);

        p1 = newP1;
        p2 = newP2;
    }

    /// <summary>
    /// Runs the slice on both layers without changing the outlines, though Indexify rewrites the
    /// vertex index fields. The back layer must report a valid, successful cut with both range
    /// indices set; the front layer fails the test only when its main shape is tangled, and its
    /// range indices, which stay -1 in this non-override call, are not checked.
    /// </summary>
    public bool DoesAllowCut(Vector3 cutPointOne, Vector3 cutPointTwo, bool usingFirstShape, SliceInfo info)
    {
        MCShape.MCHelper.Indexify(backVertices);
        MCShape.MCHelper.Indexify(frontVertices);

        MultiplyLineSegment(ref cutPointOne, ref cutPointTwo, 1.01f);
        HandleLayerData backLayer = new HandleLayerData(cutPointOne, cutPointTwo, cutPointOne, cutPointTwo, 0, usingFirstShape, info.isCWCut);
        MCShape.LayerCutInfo backCut = HandleLayer(backLayer, backVertices, false, MCShape.ShapeLayer.backLayer, true);
        if (!(backCut.valid && backCut.cutSuccess && backCut.cutStartIndex != -1 && backCut.cutEndIndex != -1))
        {

            return false;
        }

        HandleLayerData frontLayer = new HandleLayerData(cutPointOne, cutPointTwo, cutPointOne, cutPointTwo, -height, usingFirstShape, info.isCWCut);

        MCShape.LayerCutInfo frontCut = HandleLayer(frontLayer, frontVertices, false, MCShape.ShapeLayer.frontLayer, true);

        if (frontCut.mainShapeTangled)
        {
            PrintCutError("frontVertices切割失败", frontCut);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Rebuilds both shapes from a slice already computed: part1 becomes this mesh and part2 the
    /// cp_ piece, each extruded as in Init with each point's isCut flag kept on its side edge. The
    /// cut point and side arguments are not read. The cp_ lists are cleared in place, so a creator
    /// that took them through Create sees them emptied and refilled.
    /// </summary>
    public void Cut2(SliceInfo sliceInfo, Vector3 cutPointOne, Vector3 cutPointTwo, bool usingFirstShape, bool firstShapeIsToTheRightOfCut)
    {
        subEdges.Clear();
        backVertices.Clear();
        frontVertices.Clear();
        for (int j = 0, count = sliceInfo.part1.Length; j < count; j++)
        {
            miraTo.ShapePoint sp = sliceInfo.part1[j];
            Vector3 v = sp.ToVector2();
            var v1 = new MCShape.MCVertex(v);

            backVertices.Add(v1);

            v *= frontInset;
            v.z = -height;
            var v2 = new MCShape.MCVertex(v);

            frontVertices.Add(v2);

            subEdges.Add(new MCShape.MCEdge(v1, v2, sp.isCut));
        }
        MCShape.MCHelper.Indexify(backVertices);
        MCShape.MCHelper.Indexify(frontVertices);

        cp_backVertices.Clear();
        cp_frontVertices.Clear();
        cp_subEdges.Clear();
        for (int m = 0, count = sliceInfo.part2.Length; m < count; m++)
        {
            miraTo.ShapePoint sp = sliceInfo.part2[m];
            Vector3 vc = sp.ToVector2();
            var vc1 = new MCShape.MCVertex(vc);

            cp_backVertices.Add(vc1);

            vc *= frontInset;
            vc.z = -height;
            var vc2 = new MCShape.MCVertex(vc);

            cp_frontVertices.Add(vc2);

            cp_subEdges.Add(new MCShape.MCEdge(vc1, vc2, sp.isCut));
        }

        MCShape.MCHelper.Indexify(cp_backVertices);
        MCShape.MCHelper.Indexify(cp_frontVertices);
        hasBounds = false;
        BuildFacesOverVertices();
    }

    /// <summary>
    /// Slices the back layer first; the points it actually used become the front layer's backup
    /// segment, and the front layer runs in override mode so its cut range is read from the slice
    /// output even when the slice reports failure.
    /// </summary>
    public void Cut(Vector3 cutPointOne, Vector3 cutPointTwo, bool usingFirstShape, bool firstShapeIsToTheRightOfCut)
    {
        MCShape.MCHelper.Indexify(backVertices);
        MCShape.MCHelper.Indexify(frontVertices);

        MultiplyLineSegment(ref cutPointOne, ref cutPointTwo, 1.01f);
        //Back
        Vector3 actualCutPointUsed1;
        Vector3 actualCutPointUsed2;

        actualCutPointUsed1 = cutPointOne;
        actualCutPointUsed2 = cutPointTwo;

        HandleLayerData backLayer = new HandleLayerData(cutPointOne, cutPointTwo, actualCutPointUsed1, actualCutPointUsed2, 0, usingFirstShape, firstShapeIsToTheRightOfCut);
        MCShape.LayerCutInfo backCutInfo = HandleLayer(backLayer, backVertices, false,
            MCShape.ShapeLayer.backLayer);

        actualCutPointUsed1 = backCutInfo.actualCutPointUsed1;
        actualCutPointUsed2 = backCutInfo.actualCutPointUsed2;

        //Front
        HandleLayerData frontLayer = new HandleLayerData(cutPointOne, cutPointTwo, actualCutPointUsed1, actualCutPointUsed2, -height, usingFirstShape, firstShapeIsToTheRightOfCut);
        MCShape.LayerCutInfo frontCutInfo = HandleLayer(frontLayer, frontVertices, true,
            MCShape.ShapeLayer.frontLayer);

        // Indices are refreshed after slicing so the range tests in HandleEdges use the current
        // list positions.
        MCShape.MCHelper.Indexify(backVertices);
        MCShape.MCHelper.Indexify(frontVertices);

        // The slice intersection points become new vertices at each layer's depth, back at z 0 and
        // front at -height.
        MCShape.MCVertex backCutP1 = new MCShape.MCVertex(new Vector3(backCutInfo.p1.x, backCutInfo.p1.y, 0f));
        MCShape.MCVertex backCutP2 = new MCShape.MCVertex(new Vector3(backCutInfo.p2.x, backCutInfo.p2.y, 0f));
        MCShape.MCVertex frontCutP1 = new MCShape.MCVertex(new Vector3(frontCutInfo.p1.x, frontCutInfo.p1.y, -height));
        MCShape.MCVertex frontCutP2 = new MCShape.MCVertex(new Vector3(frontCutInfo.p2.x, frontCutInfo.p2.y, -height));

        /* handle edges. */
        subEdges = HandleEdges(subEdges, backCutInfo, frontCutInfo,
            backCutP1, backCutP2, frontCutP1, frontCutP2, backVertices, frontVertices, out cp_subEdges);
        MCShape.MCHelper.Indexify(backVertices);
        MCShape.MCHelper.Indexify(frontVertices);

        /* Back */
        if (backCutInfo.cutSuccess)
        {
            // The removed piece is the circular cut range followed by P2 then P1, closing its
            // outline back along the cut; when a layer's cut fails, its cp_ list keeps whatever it
            // held before.
            cp_backVertices = MCShape.MCHelper.CircularCopyRange(backVertices, backCutInfo.cutStartIndex, backCutInfo.cutEndIndex);
            cp_backVertices.Add(backCutP2);
            cp_backVertices.Add(backCutP1);

        }
        /* front */

        if (frontCutInfo.cutSuccess)
        {

            cp_frontVertices = MCShape.MCHelper.CircularCopyRange(frontVertices, frontCutInfo.cutStartIndex, frontCutInfo.cutEndIndex);
            cp_frontVertices.Add(frontCutP2);
            cp_frontVertices.Add(frontCutP1);


        }
        // The main outline drops the cut range and takes the two cut points in its place.
        MCShape.MCHelper.CircularRemoveRangeAndAdd(backVertices, backCutInfo.cutStartIndex, backCutInfo.cutEndIndex, backCutP1, backCutP2);
        MCShape.MCHelper.CircularRemoveRangeAndAdd(frontVertices, frontCutInfo.cutStartIndex, frontCutInfo.cutEndIndex, frontCutP1, frontCutP2);

        MCShape.MCHelper.Indexify(backVertices);
        MCShape.MCHelper.Indexify(frontVertices);
        // Makes UVSetup measure new bounds for the reshaped outline.
        hasBounds = false;

        BuildFacesOverVertices();
    }

    /// <summary>
    /// Slices one layer and turns the result into a circular index range of the vertices that leave
    /// the shape. The front layer (z &lt; 0) passes a zOffset of 5·(-z) to Slice, e.g. 2.5 for
    /// height 0.5; the back layer passes 0.
    /// </summary>
    private MCShape.LayerCutInfo HandleLayer(HandleLayerData data, List<MCShape.MCVertex> inVertices, bool useOverrideCutResult, MCShape.ShapeLayer shapeLayer,bool initialTest = false)
    {
        Vector3 cutPointOne = data.cutPointOne;
        Vector3 cutPointTwo = data.cutPointTwo;
        Vector3 backupCutPointOne = data.backupCutPointOne;
        Vector3 backupCutPointTwo = data.backupCutPointTwo;
        float z = data.z;
        bool usingFirstShape = data.usingFirstShape;
        bool firstShapeIsToTheRightOfCut = data.firstShapeIsToTheRightOfCut;
        var backShapePoints = MCShape.MCHelper.ShapePointsFromMCVertexList(inVertices);

            MCShape.LayerCutInfo info = new MCShape.LayerCutInfo();
            float zOffset = 0;
            if (z < 0)
            {
                float gradScale = 1;
                zOffset = (5 * (-z) * gradScale);
            }
            miraTo.ShapePoint[] resultOne;
            miraTo.ShapePoint[] resultTwo;
            miraTo.IntersectionPoint p1;
            miraTo.IntersectionPoint p2;
            MeshCreatorHelper.SliceResult result = MeshCreatorHelper.Slice(cutPointOne, cutPointTwo, usingFirstShape, firstShapeIsToTheRightOfCut, 
                backShapePoints, out resultOne, out resultTwo, out p1, out p2, shapeLayer, this, zOffset);
            info.mainShapeTangled = result.mainShapeTangled;

        // Outside an initial test, a failed slice is retried once with the backup segment, and
        // actualCutPointUsed records which segment produced the result; Cut gives the back layer
        // the same segment for both.
        if (!initialTest && !result.success)
        {
            result = MeshCreatorHelper.Slice(backupCutPointOne, backupCutPointTwo, usingFirstShape, firstShapeIsToTheRightOfCut,
                backShapePoints, out resultOne, out resultTwo, out p1, out p2, shapeLayer, this, zOffset);
            info.mainShapeTangled = result.mainShapeTangled;

            info.actualCutPointUsed1 = backupCutPointOne;
            info.actualCutPointUsed2 = backupCutPointTwo;
        }
        else
        {
            info.actualCutPointUsed1 = cutPointOne;
            info.actualCutPointUsed2 = cutPointTwo;
        }

        // Without override, a failed slice returns at once with valid false.
        if (!result.success && !useOverrideCutResult)
        {
            info.valid = false;
            info.cutSuccess = false;
            info.mainShapeTangled = result.mainShapeTangled;
            return info;
        }

        int idx1 = -1, idx2 = -1;
        int idx_sub1 = -1, idx_sub2 = -1;
        if (useOverrideCutResult)
        {
            // In override mode idx1 and idx2 are fixed at 0 and the range goes into idx_sub1 and
            // idx_sub2; a null resultOne leaves those at -1.
            idx1 = 0;
            idx2 = 0;
            bool[] results = new bool[backShapePoints.Length];
            if(resultOne!=null)
            {
                
                int tc = 0;
                // Marks shape points that also appear in resultOne, matched by exact x and y
                // equality, so a point counts as kept only if the slice returned its coordinates
                // unchanged.
                for (int i = 0; i < backShapePoints.Length; ++i)
                {
                    results[i] = false;
                    
                    var sp = backShapePoints[i];
                    foreach (var ssp in resultOne)
                    {
                        if (sp.x == ssp.x && sp.y == ssp.y)
                        {
                            results[i] = true;
                            tc++;
                            break;
                        }
                    }
                }
                // The unmarked run gives the range: its start is the first unmarked point after a
                // marked one, its end the last unmarked point before a marked one. With 6 points
                // and {0,1,2} marked, start is 3 and end is 5. If all or none are marked the
                // indices keep their initial values, and with several runs the last match wins.
                for (int i = 0; i < results.Length; ++i)
                {
                    if (results[i] && !results[NextIndex(i, results.Length)])
                    {
                        idx_sub1 = NextIndex(i, results.Length);
                    }

                    if (results[i] && !results[PrevIndex(i, results.Length)])
                    {
                        idx_sub2 = PrevIndex(i, results.Length);
                    }
                }
            }
        }
        else
        {
            bool[] results = new bool[backShapePoints.Length];

            for (int i = 0; i < backShapePoints.Length; ++i)
            {
                results[i] = false;
                var sp = backShapePoints[i];
                foreach (var ssp in resultOne)
                {
                    if (sp.x == ssp.x && sp.y == ssp.y)
                    {
                        results[i] = true;
                        break;
                    }
                }
            }

            // Same boundary search as the override branch, written to idx1 and idx2.
            for (int i = 0; i < results.Length; ++i)
            {
                if (results[i] && !results[NextIndex(i, results.Length)])
                {
                    idx1 = NextIndex(i, results.Length);
                }

                if (results[i] && !results[PrevIndex(i, results.Length)])
                {
                    idx2 = PrevIndex(i, results.Length);
                }
            }
        }
        // The back layer reports idx1 and idx2, any other layer idx_sub1 and idx_sub2, so each
        // layer's range is filled only in the mode Cut uses for it: plain for the back, override
        // for the front.
        if (shapeLayer == MCShape.ShapeLayer.backLayer)
        {
            info.cutStartIndex = idx1;
            info.cutEndIndex = idx2;
        }
        else
        {
            info.cutStartIndex = idx_sub1;
            info.cutEndIndex = idx_sub2;
        }
        info.cutSuccess = result.success;
        info.mainShapeTangled = result.mainShapeTangled;
        info.p1 = p1;
        info.p2 = p2;
        info.addChildIntersection1 = false;
        info.addChildIntersection2 = false;
        info.valid = true;

        // A successful slice with an unset index is logged outside initial tests but still
        // returned as valid.
        if(info.cutSuccess)
        {
            if(info.cutStartIndex==-1||info.cutEndIndex==-1)
            {
                if(!initialTest)
                Debug.LogWarning("cutSuccess but -1 index, mainShapeTangled: "+ info.mainShapeTangled);
            }
        }
        
        return info;
    }

    public void CleanUpRemovePieceData()
    {
    }

    /// <summary>
    /// Takes the main creator's cp_ lists themselves, not copies, together with its last computed
    /// UV bounds, so the piece's texture is mapped with the main mesh's boxes.
    /// </summary>
    public void Create(MeshCreator mainMeshCreator)
    {
        backVertices = mainMeshCreator.cp_backVertices;
        if (backVertices == null)
        {
            return;
        }
        subEdges = mainMeshCreator.cp_subEdges;
        frontVertices = mainMeshCreator.cp_frontVertices;

        mainMeshCreator.CleanUpRemovePieceData();

        SetBounds(mainMeshCreator.bottomBounds, mainMeshCreator.topBounds, mainMeshCreator.subBounds);
        BuildFacesOverVertices();
    }

    /// <summary>
    /// Stores the given subBounds list itself, so both creators then share one list object.
    /// </summary>
    void SetBounds(Bounds bottomBounds, Bounds topBounds, List<Bounds> subBounds)
    {
        hasBounds = true;
        this.bottomBounds = bottomBounds;
        this.topBounds = topBounds;
        this.subBounds = subBounds;
    }

    public void Create(Vector3[] someInputVertices)
    {
        Init(someInputVertices);
    }

    /// <summary>
    /// Returns a point on the corner's bisector line at distance inset / sin(half angle) from
    /// current, which is inset away from both edge lines; a 90° corner with inset 1 gives about
    /// 1.414. RotateTowards turns prev - current halfway toward next - current, and the direction
    /// is negated when the cross product's z is negative, so the side the point lands on follows
    /// the turn direction.
    /// </summary>
    private Vector3 UpperPoint(Vector3 next, Vector3 current, Vector3 prev, float inset)
    {
        float angle = Vector3.Angle(prev - current, next - current);

        float halfRad = Mathf.PI * (angle / 2f / 180f);
        float m = inset / Mathf.Sin(halfRad);

        Vector3 newDir = Vector3.RotateTowards(prev - current, next - current, halfRad, 0f);
        if (Vector3.Cross(prev - current, next - current).z < 0f)
        {
            newDir *= -1;
        }

        newDir = newDir / newDir.magnitude;

        newDir *= m;

        return current - newDir;
    }

    void PrintCutError(string msg, MCShape.LayerCutInfo backCutInfo)
    {
        Debug.LogError(msg + "," + backCutInfo.valid + ", " + backCutInfo.cutSuccess + "---" + backCutInfo.cutStartIndex + ", " + backCutInfo.cutEndIndex);
    }
}
