/*
 * Recolors a mesh so that every triangle has one pure red, one pure green and one pure blue
 * corner, copying vertices wherever shared corners cannot meet that rule, and writes the result
 * back to a MeshFilter or a SkinnedMeshRenderer. ConvertMeshToWireFrame handles each sub-mesh in
 * turn. It splits the triangles into edge-connected groups with FindStartTriangleGroup and
 * FindTriGroup, cuts odd closed fans with ChangeMeshFan, copies the mesh data into a MeshVertices
 * with CreateNewVertexIndexBuffer, then colors each group breadth-first from its first triangle.
 * Miscolored triangles are regrouped and given their own vertices until a pass finds none.
 * IsEndError then detaches any that remain, and IsNotUseVertex drops vertices nothing references.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Besides the nested helper types, the class keeps per-conversion state in fields. The group and
/// pending-duplicate lists are rebuilt for each sub-mesh, and the sub-mesh lists are rebuilt on
/// each ConvertMeshToWireFrame call.
/// </summary>
public class ConvertMeshWireFrame
{
    /// <summary>
    /// Editable copy of one sub-mesh: per-vertex attributes held as parallel lists indexed by
    /// vertex number, plus its index buffer. Optional attributes are null when the source mesh has
    /// none. The methods that copy or remove a vertex touch every non-null list, so an index means
    /// the same vertex in all of them.
    /// </summary>
    private class MeshVertices
    {
        public List<Vector3> verts;
        public List<Vector2> uv1;
        public List<Vector2> uv2;
        public List<Vector2> uv3;
        public List<Vector2> uv4;
        public List<Vector3> normals;
        public List<Vector4> tangents;
        /// <summary>
        /// Stored as Color32. Channels of exactly 0 and 1 convert to 0 and 255 and back without
        /// loss, so the equality tests against the pure colors still hold after a round trip.
        /// </summary>
        public List<Color32> colors;
        public List<BoneWeight> boneWeights;
        /// <summary>
        /// Three entries per triangle. A triangle whose m_OrigineIndex is k uses entries k, k+1 and
        /// k+2.
        /// </summary>
        public int[] indexBuffer;

        public MeshVertices()
        {

        }

        /// <summary>
        /// Widens the stored Color32 back to a float Color so callers can compare it with m_Red,
        /// m_Green, m_Blue or test its alpha.
        /// </summary>
        public Color GetColor(int i_Index)
        {
            return colors[i_Index];
        }

        /// <summary>
        /// Narrows to Color32 on store. All callers pass channels of 0 or 1, which survive that
        /// conversion exactly.
        /// </summary>
        public void SetColor(int i_Index, float i_R, float i_G, float i_B, float i_A)
        {
            colors[i_Index] = new Color(i_R,i_G,i_B,i_A);
        }

        public void SetColor(int i_Index, Color i_Color)
        {
            colors[i_Index] = new Color(i_Color.r, i_Color.g, i_Color.b, i_Color.a);
        }
    }

    /// <summary>
    /// Pending request to give one corner of a triangle a vertex of its own. ChangeMeshFan records
    /// it and CreateNewVertexIndexBuffer applies it. m_IndexTriangle selects corner 0, 1 or 2.
    /// </summary>
    public class InfoAddIndexBuffer
    {
        public MyTriangleGroup m_ChangedTri;
        public int m_IndexTriangle;

        public InfoAddIndexBuffer(MyTriangleGroup i_ChangedTri, int i_IndexTriangle)
        {
            m_ChangedTri = i_ChangedTri;
            m_IndexTriangle = i_IndexTriangle;
        }

        /// <summary>
        /// Index-buffer slot holding the chosen corner. Example: for corner 2 of a triangle whose
        /// m_OrigineIndex is 27, this returns slot 29.
        /// </summary>
        public int GetIndexBuffer()
        {
            return m_ChangedTri.m_Triangle.m_OrigineIndex + m_IndexTriangle; 
        }

        /// <summary>
        /// Keeps the MyTriangle corner field in step with the index buffer once that slot points at
        /// the new vertex. A corner value outside 0 to 2 matches no case and changes nothing.
        /// </summary>
        public void SetChangedVertex(int i_VertexID)
        { 
            switch (m_IndexTriangle)
            {
                case 0:
                    m_ChangedTri.m_Triangle.m_Vertex0 = i_VertexID;
                break;
                case 1:
                    m_ChangedTri.m_Triangle.m_Vertex1 = i_VertexID;
                break;
                case 2:
                    m_ChangedTri.m_Triangle.m_Vertex2 = i_VertexID;
                break;
            }
        }
    }

    /// <summary>
    /// Node tying a triangle group to up to four neighbors labelled top, right, bottom and left.
    /// Each neighbor is wrapped in a node of its own, with a top/bottom flag and a visited flag.
    /// </summary>
    public class InfoTriangleRing
    {
        public MyTriangleGroup m_TriangleGroup;
        public bool m_IsTop;
        public InfoTriangleRing m_Top;
        public InfoTriangleRing m_Right;
        public InfoTriangleRing m_Bottom;
        public InfoTriangleRing m_Left;
        public bool m_IsVisited;
        
        public InfoTriangleRing(MyTriangleGroup i_TriangleGroup, bool i_IsTop, bool i_IsVisited)
        {
            m_TriangleGroup = i_TriangleGroup;
            m_IsTop = i_IsTop;
            m_IsVisited = i_IsVisited;
        }

        /// <summary>
        /// Marks this node visited and wraps each non-null neighbor. Top gets m_IsTop false and
        /// bottom gets true, both taking the visited flag passed in. Left and right take the
        /// opposite of this node's m_IsTop and are always marked visited.
        /// </summary>
        public InfoTriangleRing(MyTriangleGroup i_TriangleGroup, bool i_IsTop, MyTriangleGroup i_Top, MyTriangleGroup i_Right, MyTriangleGroup i_Bottom, MyTriangleGroup i_Left,  bool i_IsVisitedTopBottom = false)
        {
            m_TriangleGroup = i_TriangleGroup;
            m_IsTop = i_IsTop;
            m_IsVisited = true;
            m_Top = i_Top != null ? new InfoTriangleRing(i_Top, false, i_IsVisitedTopBottom) : null;
            m_Right = i_Right != null ? new InfoTriangleRing(i_Right, !m_IsTop, true) : null;
            m_Bottom = i_Bottom != null ? new InfoTriangleRing(i_Bottom, true, i_IsVisitedTopBottom) : null;
            m_Left = i_Left != null ? new InfoTriangleRing(i_Left, !m_IsTop, true) : null;
        }
        
        /// <summary>
        /// Same neighbor wiring as the full constructor, but on an existing node whose own m_IsTop
        /// and visited flag stay as they are. Existing neighbor nodes are replaced by new ones, not
        /// updated.
        /// </summary>
        public void SetInfoTriangleRing(MyTriangleGroup i_Top, MyTriangleGroup i_Right, MyTriangleGroup i_Bottom, MyTriangleGroup i_Left,  bool i_IsVisitedTopBottom = false)
        {
            m_Top = i_Top != null ? new InfoTriangleRing(i_Top, false, i_IsVisitedTopBottom) : null;
            m_Right = i_Right != null ? new InfoTriangleRing(i_Right, !m_IsTop, true) : null;
            m_Bottom = i_Bottom != null ? new InfoTriangleRing(i_Bottom, true, i_IsVisitedTopBottom) : null;
            m_Left = i_Left != null ? new InfoTriangleRing(i_Left, !m_IsTop, true) : null;
        }
    }

    /// <summary>
    /// One vertex number together with every triangle group of the current group list that uses it,
    /// filled by ChangeMeshFan. The creating triangle is added at once, so the list never starts
    /// empty.
    /// </summary>
    public class InfoVertexTri
    {
        public int m_Vertex;
        public List<MyTriangleGroup> m_ListTriangleGroup;

        public InfoVertexTri(int i_Vertex, MyTriangleGroup i_TriangleGroup)
        {
            m_Vertex = i_Vertex;
            m_ListTriangleGroup = new List<MyTriangleGroup>();
            m_ListTriangleGroup.Add(i_TriangleGroup);
        }
    }

    /// <summary>
    /// Carried down FindTriGroup's recursion. It holds the parent's position in the group list and
    /// the parent edge that led to the child: 0 for v0-v1, 1 for v1-v2, 2 for v2-v0.
    /// </summary>
    public class InfoLastTriangle 
    {
        public int m_LastIndexGroup;
        public int m_Board;

        public InfoLastTriangle(int i_LastIndexGroup, int i_Board)
        {
            m_LastIndexGroup = i_LastIndexGroup;
            m_Board = i_Board;
        }
    }

    /// <summary>
    /// A vertex number with a list of indices, created holding one index.
    /// </summary>
    public class MultiIndexBuffer
    {
        public int m_Vertex;
        public List<int> m_ListIndex;

        public MultiIndexBuffer(int i_Vertex, int i_Index)
        {
            m_Vertex = i_Vertex;
            m_ListIndex = new List<int>();
            m_ListIndex.Add(i_Index);
        }
    }

    /// <summary>
    /// One triangle's three vertex numbers plus m_OrigineIndex, the index-buffer slot of its corner
    /// 0. The vertex fields are rewritten whenever a corner moves to a copied vertex, so they track
    /// the current index buffer rather than the source mesh.
    /// </summary>
    public class MyTriangle
    {
        public int m_Vertex0;
        public int m_Vertex1;
        public int m_Vertex2;
        public int m_OrigineIndex;

        public MyTriangle(int i_Vertex0, int i_Vertex1, int i_Vertex2, int i_OrigineIndex)
        {
            m_Vertex0 = i_Vertex0;
            m_Vertex1 = i_Vertex1;
            m_Vertex2 = i_Vertex2;
            m_OrigineIndex = i_OrigineIndex;
        }
    }

    /// <summary>
    /// A triangle inside an edge-connected group. m_GBord0, m_GBord1 and m_GBord2 point to the
    /// neighbor across edge v0-v1, v1-v2 and v2-v0. Null means an open border or a link cut by
    /// ChangeMeshFan or the error pass. m_CurrIndex is the position in the group list, and
    /// m_IsVisited is set by the breadth-first coloring and never cleared.
    /// </summary>
    public class MyTriangleGroup
    {
        public int m_CurrIndex;
        public MyTriangle m_Triangle;
        public MyTriangleGroup m_GBord0;
        public MyTriangleGroup m_GBord1;
        public MyTriangleGroup m_GBord2;
        public bool m_IsVisited;
        
        public MyTriangleGroup(MyTriangle i_CurrentTriangle , int i_Index)
        {
            m_CurrIndex = i_Index;
            m_Triangle = i_CurrentTriangle;
        }
    }

    /// <summary>
    /// Source mesh taken from whichever component was passed in. Sub-meshes are read from it.
    /// </summary>
    private Mesh m_MasterMesh;
    /// <summary>
    /// Edge-connected groups of the sub-mesh being processed, rebuilt for each sub-mesh.
    /// </summary>
    private List<List<MyTriangleGroup>> m_GroupTriangles;
    /// <summary>
    /// One list of pending corner copies per group. ChangeMeshFan fills it,
    /// CreateNewVertexIndexBuffer applies it, and it is then cleared.
    /// </summary>
    private List<List<InfoAddIndexBuffer>> m_ListAddIndexBuffer;

    /// <summary>
    /// Processed sub-meshes in source order. Index i here matches index i in m_ListSubMeshVertice.
    /// </summary>
    private List<Mesh> m_ListSubMesh;
    private List<MeshVertices> m_ListSubMeshVertice;
    /// <summary>
    /// The three corner colors. A finished triangle carries each exactly once, in any order.
    /// </summary>
    private Color m_Red = new Color(1.0f,0.0f,0.0f,1.0f);
    private Color m_Green = new Color(0.0f,1.0f,0.0f,1.0f);  
    private Color m_Blue = new Color(0.0f,0.0f,1.0f,1.0f); 
    /// <summary>
    /// Marks a vertex as not yet colored. ColorCurrentTri treats any alpha other than 1 as free.
    /// </summary>
    private Color m_ColorZero = new Color(0.0f,0.0f,0.0f,0.0f);

    /// <summary>
    /// Index of the last sub-mesh added, or -1 while the list is empty.
    /// </summary>
    public int CurrSubMesh
    {
        get {
            return m_ListSubMesh.Count -1;
        }
    }

    /// <summary>
    /// Index of the last vertex data added, or -1 while the list is empty.
    /// </summary>
    public int CurrSubMeshVertice
    {
        get {
            return m_ListSubMeshVertice.Count -1;
        }
    }

    /// <summary>
    /// Converts the mesh of whichever component is given and replaces that component's mesh with
    /// the result. One argument must be non-null. With both null, m_MasterMesh keeps its earlier
    /// value, which is null on a fresh instance.
    /// </summary>
    public void ConvertMeshToWireFrame(MeshFilter i_MeshFilter, SkinnedMeshRenderer i_SkinnedMeshRenderer)
    {
        // The MeshFilter is used when both components are given.
        if(i_MeshFilter != null) {
            m_MasterMesh = i_MeshFilter.sharedMesh;
        }
        else if(i_SkinnedMeshRenderer != null) {
            m_MasterMesh = i_SkinnedMeshRenderer.sharedMesh;
        }

        // Reset on each call so sub-mesh indices restart at 0.
        m_ListSubMesh = new List<Mesh>();
        m_ListSubMeshVertice = new List<MeshVertices>();
        

        // Each source sub-mesh is processed on its own and appended to both lists in the same
        // order.
        for(int l_IndexSubMeshSource = 0; l_IndexSubMeshSource < m_MasterMesh.subMeshCount; l_IndexSubMeshSource++) {

            Mesh l_Mesh = m_MasterMesh;

            // Both branches store what GetSubmesh returns and work on that new list entry from
            // here on.
            if(m_MasterMesh.subMeshCount > 1) {
                m_ListSubMesh.Add(m_MasterMesh.GetSubmesh(l_IndexSubMeshSource));
                l_Mesh = m_ListSubMesh[CurrSubMesh];
            }
            else {
                m_ListSubMesh.Add(m_MasterMesh.GetSubmesh(l_IndexSubMeshSource));
                l_Mesh = m_ListSubMesh[CurrSubMesh];
            }

            // Fresh for each sub-mesh. The groups and pending copies hold vertex numbers local to
            // one sub-mesh and must not carry over to the next.
            MeshVertices l_MeshChange = new MeshVertices();
            List<MyTriangle> l_ListTriangles = new List<MyTriangle>();
            m_GroupTriangles = new List<List<MyTriangleGroup>>();
            m_ListAddIndexBuffer = new List<List<InfoAddIndexBuffer>>();

            // Wraps each index-buffer triple as a MyTriangle that remembers its start slot.
            // Example: a buffer of 12 indices gives four triangles at slots 0, 3, 6 and 9.
            for(int i = 0; i < l_Mesh.triangles.Length; i += 3) {
                l_ListTriangles.Add(new MyTriangle(l_Mesh.triangles[i], l_Mesh.triangles[i+1], l_Mesh.triangles[i+2], i)); 
            }

            // FindStartTriangleGroup removes the triangles it groups from the list, so each pass
            // shrinks the list until it is empty. For a non-empty list it always returns at least
            // the starting triangle.
            while(l_ListTriangles.Count > 0) {
                List<MyTriangleGroup> l_TempGroup = FindStartTriangleGroup(l_ListTriangles);
                if(l_TempGroup != null) {
                    m_GroupTriangles.Add(l_TempGroup);
                }
            }

            // Every group's fans are checked before any vertex is copied, because
            // CreateNewVertexIndexBuffer applies all groups' pending copies in one go.
            foreach(List<MyTriangleGroup> l_GroupTriangle in m_GroupTriangles) {
                ChangeMeshFan(l_Mesh, l_GroupTriangle);
            }

            // Builds the editable vertex data from the sub-mesh, including the all-uncolored color
            // list, and applies the fan cuts.
            CreateNewVertexIndexBuffer(l_Mesh, l_MeshChange);
            m_ListAddIndexBuffer.Clear();
            
            // Coloring pass, repeated until no tested group holds a triangle lacking one red, one
            // green and one blue corner. The first pass tests every group. Later passes test only
            // groups rebuilt from miscolored triangles, which by then own their vertices.
            bool l_IsError = true;
            // Copy of the group list, so the loop can reassign l_ListTest without touching
            // m_GroupTriangles.
            List<List<MyTriangleGroup>> l_ListTest = new List<List<MyTriangleGroup>>(m_GroupTriangles);
            List<List<MyTriangleGroup>> l_ListTemp = new List<List<MyTriangleGroup>>();
            
            while(l_IsError) {

                l_IsError = false;

                foreach(List<MyTriangleGroup> l_TriangleListGroup in l_ListTest) {

                    // Each group is wiped to uncolored, its first triangle gets red, green and
                    // blue, and the walk colors the rest from neighbors already colored.
                    if(l_TriangleListGroup.Count > 0) {
                        ClearTriColor(l_MeshChange, l_TriangleListGroup);
                        ColorCurrentTri(l_MeshChange, l_TriangleListGroup[0].m_Triangle);
                        CalculTriWireFrame2(l_MeshChange, l_TriangleListGroup[0]);
                    }

                    // A fresh list for each group, because IsError appends to whatever list it
                    // receives.
                    List<MyTriangleGroup> l_IndexTriError = new List<MyTriangleGroup>();

                    // Miscolored triangles are regrouped into new edge-connected groups. The new
                    // MyTriangleGroup objects wrap the same MyTriangle instances, so vertex
                    // renumbering later reaches those triangles too.
                    if(IsError(l_MeshChange, l_TriangleListGroup, ref l_IndexTriError)) {
                        l_IsError = true;
                        
                        List<MyTriangle> l_ListTriangles2 = new List<MyTriangle>();
                        foreach(MyTriangleGroup l_TriGroup in l_IndexTriError) {
                            l_ListTriangles2.Add(l_TriGroup.m_Triangle);
                        }

                        while(l_ListTriangles2.Count > 0) {
                            List<MyTriangleGroup> l_TempGroup = FindStartTriangleGroup(l_ListTriangles2);
                            if(l_TempGroup != null) {
                                l_ListTemp.Add(l_TempGroup);
                            }
                        }

                        // Cuts each link whose neighbor is missing or already carries a full red,
                        // green and blue set, so the next pass's walk stays among miscolored
                        // triangles.
                        foreach(List<MyTriangleGroup> l_TriangleListGroup2 in l_ListTemp) {
                            foreach(MyTriangleGroup l_TriangleGroup2 in l_TriangleListGroup2) {

                                if(IsCutTriangle(l_MeshChange, l_TriangleGroup2.m_GBord0)) {
                                    l_TriangleGroup2.m_GBord0 = null;
                                }
                                if(IsCutTriangle(l_MeshChange, l_TriangleGroup2.m_GBord1)) {
                                    l_TriangleGroup2.m_GBord1 = null;
                                }
                                if(IsCutTriangle(l_MeshChange, l_TriangleGroup2.m_GBord2)) {
                                    l_TriangleGroup2.m_GBord2 = null;
                                }
                            }
                        }
                    }
                }
                
                // Gives each rebuilt group its own copies of all its vertices, so recoloring it
                // next pass cannot change colors on triangles outside it.
                if(l_IsError) {
                   foreach(List<MyTriangleGroup> l_TempGroupTriangles in l_ListTemp) {
                        CreateVertexMeshIndexBuffer(l_MeshChange, l_TempGroupTriangles);
                    }
                }

                // Only the rebuilt groups are tested next. When no error was found this list is
                // empty and the loop ends anyway.
                l_ListTest = l_ListTemp;
                l_ListTemp = new List<List<MyTriangleGroup>>();
            }

            // Any triangle still miscolored gets three vertices of its own colored red, green and
            // blue. Unreferenced vertices are then removed, which renumbers the index buffer.
            IsEndError(l_MeshChange);
            IsNotUseVertex(l_MeshChange);
            // Stored before the sub-mesh is written, so the skinned merge below can join the
            // vertex data of every sub-mesh.
            m_ListSubMeshVertice.Add(l_MeshChange);
            // Writes into the sub-mesh entry held in m_ListSubMesh, not into the source mesh.
            SetWireMesh(l_Mesh, l_MeshChange);
        }
        
        // With several sub-meshes the processed pieces are joined into one mesh. With one, the
        // processed mesh is assigned directly.
        if(m_MasterMesh.subMeshCount > 1) {

            // Only mesh is set on each instance. The transform stays at its default, which is
            // never applied because CombineMeshes below gets false for useMatrices.
            CombineInstance[] l_CombinedMeshes = new CombineInstance[m_ListSubMesh.Count];
            for(int i = 0; i < m_ListSubMesh.Count; i++) {
                l_CombinedMeshes[i].mesh = m_ListSubMesh[i];
            }
           
            if(i_MeshFilter != null) {
                // A new empty Mesh is assigned first so CombineMeshes fills a fresh target.
                // mergeSubMeshes false keeps one sub-mesh per source sub-mesh.
                i_MeshFilter.mesh = new Mesh();
                i_MeshFilter.mesh.CombineMeshes(l_CombinedMeshes,false,false);
            }
            else {

                // Bind poses are read before the shared mesh is replaced. The merged mesh is built
                // from scratch and would otherwise have none.
                List<Matrix4x4> l_Bindposes = new List<Matrix4x4>(i_SkinnedMeshRenderer.sharedMesh.bindposes);

                // false merges the triangles of every sub-mesh into a single sub-mesh of the new
                // mesh.
                i_SkinnedMeshRenderer.sharedMesh = SkinningWireMeshCombine(false);

                if(l_Bindposes != null || l_Bindposes.Count > 0) {
                    i_SkinnedMeshRenderer.sharedMesh.bindposes = l_Bindposes.ToArray();
                }

                Debug.Log("");
            }
        }

        else {

            if(i_MeshFilter != null) {
                i_MeshFilter.mesh = m_ListSubMesh[0];
            }
            else {
                // Bind poses are carried across to the processed mesh, as in the multi-sub-mesh
                // path.
                List<Matrix4x4> l_Bindposes = new List<Matrix4x4>(i_SkinnedMeshRenderer.sharedMesh.bindposes);
                i_SkinnedMeshRenderer.sharedMesh = m_ListSubMesh[0];

                if(l_Bindposes != null || l_Bindposes.Count > 0) {
                    i_SkinnedMeshRenderer.sharedMesh.bindposes = l_Bindposes.ToArray();
                }
            }
        }
    
        Debug.LogWarning("End");
    }

    /// <summary>
    /// Deletes every vertex that no index-buffer entry references and returns how many were
    /// deleted. After each removal, entries above the removed slot drop by one, and i steps back so
    /// the vertex that shifted into slot i is checked too. Example: with five vertices and a buffer
    /// using 0, 1, 3 and 4, vertex 2 goes and entries 3 and 4 become 2 and 3. Each check scans the
    /// whole buffer, so the cost grows with vertices times indices.
    /// </summary>
    int IsNotUseVertex(MeshVertices i_MeshChange)
    {
        bool l_IsInAResult = false;
        int l_ErrorFind = 0;
        for(int i = 0; i < i_MeshChange.verts.Count; i++) {
            l_IsInAResult = false;
            foreach(int l_IndexBuffer in i_MeshChange.indexBuffer) {
                if(l_IndexBuffer == i) {
                    l_IsInAResult = true;
                    break;
                }
            }

            // Every parallel list loses the same slot, so attributes stay aligned with verts.
            if(!l_IsInAResult) {
                i_MeshChange.verts.RemoveAt(i);
                i_MeshChange.colors.RemoveAt(i);

                if(i_MeshChange.uv1 != null) {
                    i_MeshChange.uv1.RemoveAt(i);
                }
                if(i_MeshChange.uv2 != null) {
                    i_MeshChange.uv2.RemoveAt(i);
                }
                if(i_MeshChange.uv3 != null) {
                    i_MeshChange.uv3.RemoveAt(i);
                }
                if(i_MeshChange.uv4 != null) {
                    i_MeshChange.uv4.RemoveAt(i);
                }
                if(i_MeshChange.normals != null) {
                    i_MeshChange.normals.RemoveAt(i);
                }
                if(i_MeshChange.tangents != null) {
                    i_MeshChange.tangents.RemoveAt(i);
                }
                if(i_MeshChange.boneWeights != null) {
                    i_MeshChange.boneWeights.RemoveAt(i);
                }
               
                for(int j = 0; j < i_MeshChange.indexBuffer.Length; j++) {
                    if(i_MeshChange.indexBuffer[j] > i) {
                        i_MeshChange.indexBuffer[j]--;
                    }
                }
                i--;
                l_ErrorFind++;
            }
        }
        return l_ErrorFind;
    }

    /// <summary>
    /// Merges the stored vertex data of all sub-meshes, including UVs, normals and tangents, into
    /// one new mesh. It edits the stored data in place: entry 0's lists grow and the other entries'
    /// index buffers are shifted, so a second call would shift them again.
    /// </summary>
    Mesh SkinningMeshCombine(bool i_IsCreateSubMesh)
    {
        Mesh l_MeshFinal = new Mesh();

        int l_OffSetIndex = 0;
        // Offsets add up the vertex counts of earlier entries. Example: with 10, 20 and 5
        // vertices, the second entry is shifted by 10 and the third by 30. Entry 0's count is read
        // at i = 1, before it grows.
        for(int i = 1; i < m_ListSubMeshVertice.Count; i++) {

            l_OffSetIndex += m_ListSubMeshVertice[i-1].verts.Count;

            for(int j = 0; j < m_ListSubMeshVertice[i].indexBuffer.Length; j++) {
                m_ListSubMeshVertice[i].indexBuffer[j] = m_ListSubMeshVertice[i].indexBuffer[j] + l_OffSetIndex;
            }

            m_ListSubMeshVertice[0].verts.AddRange(m_ListSubMeshVertice[i].verts);
            m_ListSubMeshVertice[0].colors.AddRange(m_ListSubMeshVertice[i].colors);
            // An attribute present on a later entry is appended onto entry 0's list, so entry 0
            // must hold that list as well.
            if(m_ListSubMeshVertice[i].uv1 != null) {
                m_ListSubMeshVertice[0].uv1.AddRange(m_ListSubMeshVertice[i].uv1);
            }
            if(m_ListSubMeshVertice[i].uv2 != null) {
                m_ListSubMeshVertice[0].uv2.AddRange(m_ListSubMeshVertice[i].uv2);
            }
            if(m_ListSubMeshVertice[i].uv3 != null) {
                m_ListSubMeshVertice[0].uv3.AddRange(m_ListSubMeshVertice[i].uv3);
            }
            if(m_ListSubMeshVertice[i].uv4 != null) {
                m_ListSubMeshVertice[0].uv4.AddRange(m_ListSubMeshVertice[i].uv4);
            }
            if(m_ListSubMeshVertice[i].normals != null) {
                m_ListSubMeshVertice[0].normals.AddRange(m_ListSubMeshVertice[i].normals);
            }
            if(m_ListSubMeshVertice[i].tangents != null) {
                m_ListSubMeshVertice[0].tangents.AddRange(m_ListSubMeshVertice[i].tangents);
            }      
            if(m_ListSubMeshVertice[i].boneWeights != null) {
                m_ListSubMeshVertice[0].boneWeights.AddRange(m_ListSubMeshVertice[i].boneWeights);
            }
        }

        l_MeshFinal.SetVertices(m_ListSubMeshVertice[0].verts);
        l_MeshFinal.SetColors(m_ListSubMeshVertice[0].colors);
        if(m_ListSubMeshVertice[0].uv1 != null) {
            l_MeshFinal.SetUVs(0, m_ListSubMeshVertice[0].uv1);
        }
        if(m_ListSubMeshVertice[0].uv2 != null) {
            l_MeshFinal.SetUVs(1, m_ListSubMeshVertice[0].uv2);
        }
        if(m_ListSubMeshVertice[0].uv3 != null) {
            l_MeshFinal.SetUVs(2, m_ListSubMeshVertice[0].uv3);
        }
        if(m_ListSubMeshVertice[0].uv4 != null) {
            l_MeshFinal.SetUVs(3, m_ListSubMeshVertice[0].uv4);
        }
        if(m_ListSubMeshVertice[0].normals != null) {
            l_MeshFinal.SetNormals(m_ListSubMeshVertice[0].normals);
        }
        if(m_ListSubMeshVertice[0].tangents != null) {
            l_MeshFinal.SetTangents(m_ListSubMeshVertice[0].tangents);
        }
        if(m_ListSubMeshVertice[0].boneWeights != null) {
            l_MeshFinal.boneWeights = m_ListSubMeshVertice[0].boneWeights.ToArray();
        }

        l_MeshFinal.RecalculateBounds();

        // true keeps one sub-mesh per entry, using its already shifted indices. false concatenates
        // all index buffers into sub-mesh 0.
        if(i_IsCreateSubMesh) {

            l_MeshFinal.subMeshCount = m_ListSubMeshVertice.Count;
            for(int i = 0; i < m_ListSubMeshVertice.Count; i++) {
                l_MeshFinal.SetTriangles(new List<int>(m_ListSubMeshVertice[i].indexBuffer), i);
            }
        }
        else {

            List<int> l_IndexBufferFusion = new List<int>(m_ListSubMeshVertice[0].indexBuffer);

            for(int i = 1; i < m_ListSubMeshVertice.Count; i++) {
                l_IndexBufferFusion.AddRange(new List<int>(m_ListSubMeshVertice[i].indexBuffer)); 
            }

            l_MeshFinal.SetTriangles(l_IndexBufferFusion,0);
        }
        return l_MeshFinal;
    }

    /// <summary>
    /// Same merge as SkinningMeshCombine, but it copies only positions, colors and bone weights,
    /// the attributes SetWireMesh writes. It changes the stored data in place in the same way.
    /// </summary>
    Mesh SkinningWireMeshCombine(bool i_IsCreateSubMesh)
    {
        Mesh l_MeshFinal = new Mesh();

        int l_OffSetIndex = 0;
        for(int i = 1; i < m_ListSubMeshVertice.Count; i++) {

            l_OffSetIndex += m_ListSubMeshVertice[i-1].verts.Count;

            for(int j = 0; j < m_ListSubMeshVertice[i].indexBuffer.Length; j++) {
                m_ListSubMeshVertice[i].indexBuffer[j] = m_ListSubMeshVertice[i].indexBuffer[j] + l_OffSetIndex;
            }

            m_ListSubMeshVertice[0].verts.AddRange(m_ListSubMeshVertice[i].verts);
            m_ListSubMeshVertice[0].colors.AddRange(m_ListSubMeshVertice[i].colors);
            if(m_ListSubMeshVertice[i].boneWeights != null) {
                m_ListSubMeshVertice[0].boneWeights.AddRange(m_ListSubMeshVertice[i].boneWeights);
            }
        }

        l_MeshFinal.SetVertices(m_ListSubMeshVertice[0].verts);
        l_MeshFinal.SetColors(m_ListSubMeshVertice[0].colors);
        if(m_ListSubMeshVertice[0].boneWeights != null) {
            l_MeshFinal.boneWeights = m_ListSubMeshVertice[0].boneWeights.ToArray();
        }

        l_MeshFinal.RecalculateBounds();

        if(i_IsCreateSubMesh) {

            l_MeshFinal.subMeshCount = m_ListSubMeshVertice.Count;
            for(int i = 0; i < m_ListSubMeshVertice.Count; i++) {
                l_MeshFinal.SetTriangles(new List<int>(m_ListSubMeshVertice[i].indexBuffer), i);
            }
        }
        else {

            List<int> l_IndexBufferFusion = new List<int>(m_ListSubMeshVertice[0].indexBuffer);

            for(int i = 1; i < m_ListSubMeshVertice.Count; i++) {
                l_IndexBufferFusion.AddRange(new List<int>(m_ListSubMeshVertice[i].indexBuffer)); 
            }

            l_MeshFinal.SetTriangles(l_IndexBufferFusion,0);
        }

        return l_MeshFinal;
    }

    /// <summary>
    /// Writes every attribute of a MeshVertices into a mesh. Vertices go in before triangles
    /// because Unity rejects triangle indices beyond the current vertex count.
    /// </summary>
    void SetMesh(Mesh i_Mesh, MeshVertices i_MeshChange)
    {
        i_Mesh.SetVertices(i_MeshChange.verts);
        i_Mesh.SetColors(i_MeshChange.colors);

        if(i_MeshChange.uv1 != null) {
            i_Mesh.SetUVs(0, i_MeshChange.uv1);
        }
        if(i_MeshChange.uv2 != null) {
            i_Mesh.SetUVs(1, i_MeshChange.uv2);
        }
        if(i_MeshChange.uv3 != null) {
            i_Mesh.SetUVs(2, i_MeshChange.uv3);
        }
        if(i_MeshChange.uv4 != null) {
            i_Mesh.SetUVs(3, i_MeshChange.uv4);
        }
        if(i_MeshChange.normals != null) {
            i_Mesh.SetNormals(i_MeshChange.normals);
        }
        if(i_MeshChange.tangents != null) {
            i_Mesh.SetTangents(i_MeshChange.tangents);
        }
        if(i_MeshChange.boneWeights != null) {
            i_Mesh.boneWeights = i_MeshChange.boneWeights.ToArray();
        }

        i_Mesh.triangles = i_MeshChange.indexBuffer;
    }

    /// <summary>
    /// Writes only positions, colors, bone weights and triangles. Vertices are set first so the
    /// larger indices created by vertex copying are in range when the triangles are assigned.
    /// </summary>
    void SetWireMesh(Mesh i_Mesh, MeshVertices i_MeshChange)
    {
        i_Mesh.SetVertices(i_MeshChange.verts);
        i_Mesh.SetColors(i_MeshChange.colors);
        if(i_MeshChange.boneWeights != null) {
            i_Mesh.boneWeights = i_MeshChange.boneWeights.ToArray();
        }

        i_Mesh.triangles = i_MeshChange.indexBuffer;
    }

    /// <summary>
    /// Counts the triangles of the final index buffer whose corners are not exactly red, green and
    /// blue in one of the six orders. Each one is detached by CreateVertexIndexBufferEnd, which
    /// gives it three new vertices colored red, green and blue in corner order, so every triangle
    /// passes this test afterwards. The old vertices remain until IsNotUseVertex removes any that
    /// became unreferenced.
    /// </summary>
    int IsEndError(MeshVertices i_MeshChange)
    {
        int l_ErrorFind = 0;
        // The buffer holds whole triangles, so stepping by three visits each triangle's corners at
        // i, i+1 and i+2.
        for(int i = 0; i < i_MeshChange.indexBuffer.Length; i+=3) {
            if(!(i_MeshChange.GetColor(i_MeshChange.indexBuffer[i]) ==  m_Red  &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+1]) ==  m_Green &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+2]) ==  m_Blue ) &&
                                                                            
               !(i_MeshChange.GetColor(i_MeshChange.indexBuffer[i]) ==  m_Red  &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+1]) ==  m_Blue &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+2]) ==  m_Green ) &&
                                                                            
               !(i_MeshChange.GetColor(i_MeshChange.indexBuffer[i]) ==  m_Green  &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+1]) ==  m_Red &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+2]) ==  m_Blue) &&
              
               !(i_MeshChange.GetColor(i_MeshChange.indexBuffer[i]) ==  m_Green  &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+1]) ==  m_Blue &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+2]) ==  m_Red ) &&

               !(i_MeshChange.GetColor(i_MeshChange.indexBuffer[i]) ==  m_Blue  &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+1]) ==  m_Red &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+2]) ==  m_Green) &&
               
               !(i_MeshChange.GetColor(i_MeshChange.indexBuffer[i]) ==  m_Blue  &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+1]) ==  m_Green &&
               i_MeshChange.GetColor(i_MeshChange.indexBuffer[i+2]) ==  m_Red )) {
               
                CreateVertexIndexBufferEnd(i_MeshChange,i); 
                l_ErrorFind++;
            }
        }
        return l_ErrorFind;
    }

    /// <summary>
    /// Returns the list index of the first triangle with at least one edge that no other listed
    /// triangle shares, so a group on an open surface starts at a border. Stopping after two edges
    /// only ends the search early; the result is the same as testing all three.
    /// </summary>
    int FindFirstTriangleGroup(List<MyTriangle> i_ListTriangles)
    {
        // A closed mesh has no triangle on a border: its group starts from the first one.
        int l_Index = 0;

        for(int i = 0; i < i_ListTriangles.Count; i++) {

            int l_BordEmpty = 0;

            if(FindAdjacencyTri(i_ListTriangles, i, i_ListTriangles[i].m_Vertex0, i_ListTriangles[i].m_Vertex1) == -1) {
                l_BordEmpty++;
            }
            if(FindAdjacencyTri(i_ListTriangles, i, i_ListTriangles[i].m_Vertex1, i_ListTriangles[i].m_Vertex2) == -1) {
                l_BordEmpty++;
            }
            if(l_BordEmpty >= 1) {
                l_Index = i;
                break;
            }
            if(FindAdjacencyTri(i_ListTriangles, i, i_ListTriangles[i].m_Vertex2, i_ListTriangles[i].m_Vertex0) == -1) {
                l_BordEmpty++;
            }
            if(l_BordEmpty >= 1) {
                l_Index = i;
                break;
            }
        }
        return l_Index;
    }

    /// <summary>
    /// Builds one edge-connected group from FindFirstTriangleGroup's pick, removes its triangles
    /// from the caller's list and returns it. The list must not be empty, because FindTriGroup
    /// reads its start entry unconditionally. It returns null only when no index was collected,
    /// which a non-empty list never produces.
    /// </summary>
    List<MyTriangleGroup> FindStartTriangleGroup(List<MyTriangle> i_ListTriangles)
    {
        List<MyTriangleGroup> l_ListTriangleGroup = new List<MyTriangleGroup>();
        List<int> l_IndexTriangleGroup = new List<int>();
        int l_IndexFirst = FindFirstTriangleGroup(i_ListTriangles); 

        FindTriGroup(l_ListTriangleGroup, l_IndexTriangleGroup, i_ListTriangles, l_IndexFirst, null);

        if(l_IndexTriangleGroup.Count > 0) {
            // Removal runs from the highest index down, so each removal leaves the positions still
            // to be removed unshifted. Example: indices 2, 5 and 9 are removed as 9, then 5, then
            // 2.
            l_IndexTriangleGroup.Sort();

            for(int i = l_IndexTriangleGroup.Count - 1; i >= 0; i--) {
                 i_ListTriangles.RemoveAt(l_IndexTriangleGroup[i]);
            }

            return l_ListTriangleGroup;    
        }
        return null;
    }

    /// <summary>
    /// Linear search for i_Index among the collected list indices. FindTriGroup appends to that
    /// list and to the group list together, so the position returned also picks the matching
    /// MyTriangleGroup. i_FindIndex is left unchanged when nothing is found.
    /// </summary>
    bool FindIndex(List<int> i_IndexTriangleGroup, int i_Index, ref int i_FindIndex)
    {
        for(int i = 0; i < i_IndexTriangleGroup.Count; i++) {
            if(i_IndexTriangleGroup[i] == i_Index) {
                i_FindIndex = i;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Links a newly added triangle with the triangle it was reached from, in both directions. The
    /// parent's slot is the edge it was reached across. The child's slot is found by matching that
    /// edge's two vertices against each child edge in either order. Example: parent edge 1 is (5,
    /// 8) and the child is (8, 5, 3); child edge 0 is (8, 5), so child.m_GBord0 gets the parent. If
    /// no child edge matches, only the parent side is set.
    /// </summary>
    void Adj2Tri(MyTriangleGroup i_MyTriangleGroup, MyTriangleGroup i_LastTriangleGroup, int i_LastBoard)
    {
        int l_Vertex0 = i_MyTriangleGroup.m_Triangle.m_Vertex0;
        int l_Vertex1 = i_MyTriangleGroup.m_Triangle.m_Vertex1;
        int l_Vertex2 = i_MyTriangleGroup.m_Triangle.m_Vertex2;

        if(i_LastBoard == 0) {
            i_LastTriangleGroup.m_GBord0 = i_MyTriangleGroup;
            
            if((l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex0 &&
                l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex1) ||
               (l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex1 &&
                l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex0)) {
                i_MyTriangleGroup.m_GBord0 = i_LastTriangleGroup;
            }
            else if((l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex0 &&
                     l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex1) ||
                    (l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex1 &&
                     l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex0)) {
                i_MyTriangleGroup.m_GBord1 = i_LastTriangleGroup;
            }
            else if((l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex0 &&
                     l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex1) ||
                    (l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex1 &&
                     l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex0)) {
                i_MyTriangleGroup.m_GBord2 = i_LastTriangleGroup;
            }
        }
        else if(i_LastBoard == 1) {
            i_LastTriangleGroup.m_GBord1 = i_MyTriangleGroup;

            if((l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex1 &&
                l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex2) ||
               (l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex2 &&
                l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex1)) {
                i_MyTriangleGroup.m_GBord0 = i_LastTriangleGroup;
            }
            else if((l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex1 &&
                     l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex2) ||
                    (l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex2 &&
                     l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex1)) {
                i_MyTriangleGroup.m_GBord1 = i_LastTriangleGroup;
            }
            else if((l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex1 &&
                     l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex2) ||
                    (l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex2 &&
                     l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex1)) {
                i_MyTriangleGroup.m_GBord2 = i_LastTriangleGroup;
            }
        }
        else if(i_LastBoard == 2) {
            i_LastTriangleGroup.m_GBord2 = i_MyTriangleGroup;

            if((l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex2 &&
                l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex0) ||
               (l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex0 &&
                l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex2)) {
                i_MyTriangleGroup.m_GBord0 = i_LastTriangleGroup;
            }
            else if((l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex2 &&
                     l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex0) ||
                    (l_Vertex1 == i_LastTriangleGroup.m_Triangle.m_Vertex0 &&
                     l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex2)) {
                i_MyTriangleGroup.m_GBord1 = i_LastTriangleGroup;
            }
            else if((l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex2 &&
                     l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex0) ||
                    (l_Vertex2 == i_LastTriangleGroup.m_Triangle.m_Vertex0 &&
                     l_Vertex0 == i_LastTriangleGroup.m_Triangle.m_Vertex2)) {
                i_MyTriangleGroup.m_GBord2 = i_LastTriangleGroup;
            }
        }
    }

    /// <summary>
    /// Transforms every vertex position by the matrix as an affine point, ignoring the bottom row.
    /// Normals and tangents are not touched.
    /// </summary>
    void MoveVertexFromMatrix(MeshVertices i_MeshChange, Matrix4x4 i_Matrix)
    {
        for(int i = 0; i < i_MeshChange.verts.Count; i++) {

            i_MeshChange.verts[i] = i_Matrix.MultiplyPoint3x4(i_MeshChange.verts[i]); 
        }
    }

    /// <summary>
    /// Marks each corner of each triangle in the group as uncolored, so the following walk starts
    /// from a blank group. A vertex shared with another group is cleared as well.
    /// </summary>
    void ClearTriColor(MeshVertices i_MeshChange, List<MyTriangleGroup> i_ListTriangleGroup)
    {
        foreach(MyTriangleGroup l_MyTriangleGroup in i_ListTriangleGroup) {
            i_MeshChange.SetColor(l_MyTriangleGroup.m_Triangle.m_Vertex0, m_ColorZero);
            i_MeshChange.SetColor(l_MyTriangleGroup.m_Triangle.m_Vertex1, m_ColorZero);
            i_MeshChange.SetColor(l_MyTriangleGroup.m_Triangle.m_Vertex2, m_ColorZero);
        }
    }

    /// <summary>
    /// Depth-first collection of an edge-connected group. It appends the triangle at i_indexFirst
    /// to both output lists and links it to the parent it came from. Then, for each of its three
    /// edges, it either recurses into an unseen neighbor or links to the neighbor already in the
    /// group. Recursion depth can reach the group's triangle count. Each FindAdjacencyTri call
    /// scans the whole list, so building a group costs about the square of the list size.
    /// </summary>
    void FindTriGroup(List<MyTriangleGroup> i_ListTriangleGroup, List<int> i_IndexTriangleGroup, List<MyTriangle> i_ListTriangles, int i_indexFirst, InfoLastTriangle i_LastInfo)
    {
        MyTriangle l_TriFirst = i_ListTriangles[i_indexFirst];
        i_IndexTriangleGroup.Add(i_indexFirst);
        // m_CurrIndex is the group position at insertion, the value later passed in
        // InfoLastTriangle as the parent position.
        i_ListTriangleGroup.Add(new MyTriangleGroup(l_TriFirst, i_ListTriangleGroup.Count));
        int l_LastIndexGroup = i_ListTriangleGroup.Count - 1;

        if(i_LastInfo != null) {
            Adj2Tri(i_ListTriangleGroup[l_LastIndexGroup], i_ListTriangleGroup[i_LastInfo.m_LastIndexGroup], i_LastInfo.m_Board);
        }

        int l_FindIndex = 0;
        int l_IndexAdjTriIndex = FindAdjacencyTri(i_ListTriangles, i_indexFirst, l_TriFirst.m_Vertex0, l_TriFirst.m_Vertex1);
        if(l_IndexAdjTriIndex != -1) {
            
            if(!FindIndex(i_IndexTriangleGroup, l_IndexAdjTriIndex, ref l_FindIndex)) {
                FindTriGroup(i_ListTriangleGroup ,i_IndexTriangleGroup, i_ListTriangles, l_IndexAdjTriIndex, new InfoLastTriangle(l_LastIndexGroup, 0));
            }
            else {
                // The neighbor was met earlier, so only this side's link is set here. That
                // triangle sets its own side when it checks the shared edge.
                i_ListTriangleGroup[l_LastIndexGroup].m_GBord0 = i_ListTriangleGroup[l_FindIndex];
            }
        }

        l_IndexAdjTriIndex = FindAdjacencyTri(i_ListTriangles, i_indexFirst,  l_TriFirst.m_Vertex1, l_TriFirst.m_Vertex2);
        if(l_IndexAdjTriIndex != -1) {

            if(!FindIndex(i_IndexTriangleGroup, l_IndexAdjTriIndex, ref l_FindIndex)) {
                FindTriGroup(i_ListTriangleGroup ,i_IndexTriangleGroup, i_ListTriangles, l_IndexAdjTriIndex, new InfoLastTriangle(l_LastIndexGroup, 1));
            }
            else {
                i_ListTriangleGroup[l_LastIndexGroup].m_GBord1 = i_ListTriangleGroup[l_FindIndex];
            }
        }

        l_IndexAdjTriIndex = FindAdjacencyTri(i_ListTriangles, i_indexFirst, l_TriFirst.m_Vertex2, l_TriFirst.m_Vertex0);
        if(l_IndexAdjTriIndex != -1) {

            if(!FindIndex(i_IndexTriangleGroup, l_IndexAdjTriIndex, ref l_FindIndex)) {
                FindTriGroup(i_ListTriangleGroup ,i_IndexTriangleGroup, i_ListTriangles, l_IndexAdjTriIndex, new InfoLastTriangle(l_LastIndexGroup, 2));
            }
            else {
                i_ListTriangleGroup[l_LastIndexGroup].m_GBord2 = i_ListTriangleGroup[l_FindIndex];
            }
        }
    }
    
    /// <summary>
    /// Breadth-first walk over group links from the start triangle. Each unvisited neighbor is
    /// colored as it is queued, so its colors follow from triangles colored before it. A triangle
    /// is marked visited only when dequeued, so it can be queued twice; the second ColorCurrentTri
    /// call then finds all corners colored and changes nothing. Cut links stop the walk, and
    /// triangles reachable only through them are not colored by it.
    /// </summary>
    void CalculTriWireFrame2(MeshVertices i_MeshChange, MyTriangleGroup i_TriangleGroup)
    {
        List<MyTriangleGroup> l_ListGroupCheck = new List<MyTriangleGroup>();
        MyTriangleGroup l_CurrGroup = i_TriangleGroup;

        l_CurrGroup.m_IsVisited = true;

        do {
            if(l_ListGroupCheck.Count > 0) {
                l_CurrGroup = l_ListGroupCheck[0];
                l_CurrGroup.m_IsVisited = true;
                l_ListGroupCheck.RemoveAt(0);
            }

            if(l_CurrGroup.m_GBord0 != null) {
                if(!l_CurrGroup.m_GBord0.m_IsVisited) {
                    ColorCurrentTri(i_MeshChange, l_CurrGroup.m_GBord0.m_Triangle);
                    l_ListGroupCheck.Add(l_CurrGroup.m_GBord0);
                }
            }

            if(l_CurrGroup.m_GBord1 != null) {
                if(!l_CurrGroup.m_GBord1.m_IsVisited) {
                    ColorCurrentTri(i_MeshChange, l_CurrGroup.m_GBord1.m_Triangle);
                    l_ListGroupCheck.Add(l_CurrGroup.m_GBord1);
                }
            }

            if(l_CurrGroup.m_GBord2 != null) {
                if(!l_CurrGroup.m_GBord2.m_IsVisited) {
                    ColorCurrentTri(i_MeshChange, l_CurrGroup.m_GBord2.m_Triangle);
                    l_ListGroupCheck.Add(l_CurrGroup.m_GBord2);
                }
            }

        }while(l_ListGroupCheck.Count > 0);
    }

    /// <summary>
    /// Colors a triangle from what its corners already hold, with alpha 1 meaning colored. With no
    /// colored corner, corners 0, 1 and 2 become red, green and blue. With one free corner, that
    /// corner takes the color the other two lack, or red when those two are equal. With two free
    /// corners, they take the two colors other than the fixed one. A triangle with three colored
    /// corners matches no branch and is left as is.
    /// </summary>
    void ColorCurrentTri(MeshVertices i_MeshChange, MyTriangle i_FindTri)
    {
        Color l_Col0 = new Color();
        Color l_Col1 = new Color();

        // Example: a fresh triangle after ClearTriColor has alpha 0 on every corner and takes red,
        // green, blue in corner order.
        if( i_MeshChange.GetColor(i_FindTri.m_Vertex0).a != 1.0f && 
            i_MeshChange.GetColor(i_FindTri.m_Vertex1).a != 1.0f && 
            i_MeshChange.GetColor(i_FindTri.m_Vertex2).a != 1.0f) {

            i_MeshChange.SetColor(i_FindTri.m_Vertex0, 1.0f, 0.0f, 0.0f, 1.0f);
            i_MeshChange.SetColor(i_FindTri.m_Vertex1, 0.0f, 1.0f, 0.0f, 1.0f);
            i_MeshChange.SetColor(i_FindTri.m_Vertex2, 0.0f, 0.0f, 1.0f, 1.0f);
        }
        else if(i_MeshChange.GetColor(i_FindTri.m_Vertex0).a != 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex1).a == 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex2).a == 1.0f) {

            // Example: corners 1 and 2 are red and blue, so corner 0 becomes green.
            SetColor(i_MeshChange.GetColor(i_FindTri.m_Vertex1),
                i_MeshChange.GetColor(i_FindTri.m_Vertex2), 
                ref l_Col0);  
            i_MeshChange.SetColor(i_FindTri.m_Vertex0, l_Col0);
        }
        else if(i_MeshChange.GetColor(i_FindTri.m_Vertex1).a != 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex0).a == 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex2).a == 1.0f) {

            SetColor(i_MeshChange.GetColor(i_FindTri.m_Vertex0),
                i_MeshChange.GetColor(i_FindTri.m_Vertex2), 
                ref l_Col0);     
            i_MeshChange.SetColor(i_FindTri.m_Vertex1, l_Col0);
        }
        else if(i_MeshChange.GetColor(i_FindTri.m_Vertex2).a != 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex0).a == 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex1).a == 1.0f) {

             SetColor(i_MeshChange.GetColor(i_FindTri.m_Vertex0),
                i_MeshChange.GetColor(i_FindTri.m_Vertex1), 
                ref l_Col0);     
            i_MeshChange.SetColor(i_FindTri.m_Vertex2, l_Col0);
        }
        else if(i_MeshChange.GetColor(i_FindTri.m_Vertex0).a != 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex1).a != 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex2).a == 1.0f) {
            
            // Example: corner 2 is green, so Set2Color returns red and blue, and corners 0 and 1
            // take them in that order.
            Set2Color(ref l_Col0, ref l_Col1, i_MeshChange.GetColor(i_FindTri.m_Vertex2));

            i_MeshChange.SetColor(i_FindTri.m_Vertex0, l_Col0);
            i_MeshChange.SetColor(i_FindTri.m_Vertex1, l_Col1);
        }
        else if(i_MeshChange.GetColor(i_FindTri.m_Vertex1).a != 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex2).a != 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex0).a == 1.0f) {
            
            Set2Color(ref l_Col0, ref l_Col1, i_MeshChange.GetColor(i_FindTri.m_Vertex0));

            i_MeshChange.SetColor(i_FindTri.m_Vertex1, l_Col0);
            i_MeshChange.SetColor(i_FindTri.m_Vertex2, l_Col1);
        }
        else if(i_MeshChange.GetColor(i_FindTri.m_Vertex2).a != 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex0).a != 1.0f && 
                i_MeshChange.GetColor(i_FindTri.m_Vertex1).a == 1.0f) {
            
            // Corner 1 is fixed here. The first returned color goes to corner 2 and the second to
            // corner 0. Example: with corner 1 red, corner 2 becomes green and corner 0 blue.
            Set2Color(ref l_Col0, ref l_Col1, i_MeshChange.GetColor(i_FindTri.m_Vertex1));

            i_MeshChange.SetColor(i_FindTri.m_Vertex2, l_Col0);
            i_MeshChange.SetColor(i_FindTri.m_Vertex0, l_Col1);
        }
    }

    /// <summary>
    /// Fills the two outputs with the pair that completes i_Col2. Red gives green then blue, green
    /// gives red then blue, and blue gives red then green. It writes only when both outputs still
    /// have alpha 0, which the fresh Color values from ColorCurrentTri always have. Any other
    /// i_Col2 leaves them at zero, so those corners stay uncolored.
    /// </summary>
    void Set2Color(ref Color i_Col0Ref, ref Color i_Col1Ref, Color i_Col2)
    {
        if(i_Col0Ref.a == 0.0f && i_Col1Ref.a == 0.0f) {

            if(i_Col2 == m_Red) {
                i_Col0Ref.a = 1.0f;
                i_Col0Ref.r = 0.0f;
                i_Col0Ref.g = 1.0f;
                i_Col0Ref.b = 0.0f; 

                i_Col1Ref.a = 1.0f;
                i_Col1Ref.r = 0.0f;
                i_Col1Ref.g = 0.0f;
                i_Col1Ref.b = 1.0f;
            }
            else if(i_Col2 == m_Green) {
                i_Col0Ref.a = 1.0f;
                i_Col0Ref.r = 1.0f;
                i_Col0Ref.g = 0.0f;
                i_Col0Ref.b = 0.0f;

                i_Col1Ref.a = 1.0f;
                i_Col1Ref.r = 0.0f;
                i_Col1Ref.g = 0.0f;
                i_Col1Ref.b = 1.0f;
            }
            else if(i_Col2 == m_Blue) {
                i_Col0Ref.a = 1.0f;
                i_Col0Ref.r = 1.0f;
                i_Col0Ref.g = 0.0f;
                i_Col0Ref.b = 0.0f;

                i_Col1Ref.a = 1.0f;
                i_Col1Ref.r = 0.0f;
                i_Col1Ref.g = 1.0f;
                i_Col1Ref.b = 0.0f;
            }
        }
    }

    /// <summary>
    /// Writes into i_ColRef the third color that completes the pair. Red with green gives blue, and
    /// red with blue gives green. Anything else, green with blue or two equal colors, gives red.
    /// Nothing is written if i_ColRef is already colored.
    /// </summary>
    void SetColor(Color i_Col0, Color i_Col1, ref Color i_ColRef)
    {
        if(i_ColRef.a == 0.0f) {

            if((i_Col0 == m_Red && i_Col1 == m_Green) ||
               (i_Col0 == m_Green && i_Col1 == m_Red)) {

                i_ColRef.a = 1.0f;
                i_ColRef.r = 0.0f;
                i_ColRef.g = 0.0f;
                i_ColRef.b = 1.0f; 
            }
            else if((i_Col0 == m_Red && i_Col1 == m_Blue) ||
                    (i_Col0 == m_Blue && i_Col1 == m_Red)) {

                i_ColRef.a = 1.0f;
                i_ColRef.r = 0.0f;
                i_ColRef.g = 1.0f;
                i_ColRef.b = 0.0f;
            }
            else {
                i_ColRef.a = 1.0f;
                i_ColRef.r = 1.0f;
                i_ColRef.g = 0.0f;
                i_ColRef.b = 0.0f;
            }
        }
    }

    /// <summary>
    /// Returns the list index of the first other triangle that has i_Point1 and i_Point2 as two of
    /// its corners, in either order, or -1 if none does. On an edge shared by more than two
    /// triangles, only the lowest index is found.
    /// </summary>
    int FindAdjacencyTri(List<MyTriangle> listTriangle, int i_CurrIndex, int i_Point1, int i_Point2)
    {
        for(int i = 0; i < listTriangle.Count; i++) {

            if(i != i_CurrIndex) {
                // The six tests cover every ordered pair of corners, so winding order does not
                // matter.
                if ((listTriangle[i].m_Vertex0 == i_Point1 && listTriangle[i].m_Vertex1 == i_Point2) ||
                    (listTriangle[i].m_Vertex1 == i_Point1 && listTriangle[i].m_Vertex0 == i_Point2) ||
                    (listTriangle[i].m_Vertex1 == i_Point1 && listTriangle[i].m_Vertex2 == i_Point2) ||
                    (listTriangle[i].m_Vertex2 == i_Point1 && listTriangle[i].m_Vertex1 == i_Point2) ||
                    (listTriangle[i].m_Vertex2 == i_Point1 && listTriangle[i].m_Vertex0 == i_Point2) ||
                    (listTriangle[i].m_Vertex0 == i_Point1 && listTriangle[i].m_Vertex2 == i_Point2)) {

                    return i; 
                }
            }
        }        
        return -1;
    }

    /// <summary>
    /// Appends each triangle of the group whose corners are not exactly red, green and blue in one
    /// of the six orders, then reports whether the list is non-empty. Uncolored corners and
    /// repeated colors both count as errors. The list is appended to, never cleared.
    /// </summary>
    bool IsError(MeshVertices i_MeshChange, List<MyTriangleGroup> i_ListMyTriangleGroup, ref List<MyTriangleGroup> i_IndexError)
    {
        for(int i = 0; i < i_ListMyTriangleGroup.Count; i++) {
            if(!(i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex0) ==  m_Red  &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex1) ==  m_Green &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex2) ==  m_Blue ) &&
                    
               !(i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex0) ==  m_Red  &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex1) ==  m_Blue &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex2) ==  m_Green ) &&
                   
               !(i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex0) ==  m_Green  &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex1) ==  m_Red &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex2) ==  m_Blue) &&
              
               !(i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex0) ==  m_Green  &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex1) ==  m_Blue &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex2) ==  m_Red ) &&

               !(i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex0) ==  m_Blue  &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex1) ==  m_Red &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex2) ==  m_Green) &&
               
               !(i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex0) ==  m_Blue  &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex1) ==  m_Green &&
                i_MeshChange.GetColor(i_ListMyTriangleGroup[i].m_Triangle.m_Vertex2) ==  m_Red )) {

                i_IndexError.Add(i_ListMyTriangleGroup[i]);
            }
        }

        return i_IndexError.Count > 0;
    }

    /// <summary>
    /// Finds vertices whose triangles in this group close into a fan of odd size and records one
    /// corner copy for each. It also cuts the links of the fan's first triangle so the coloring
    /// walk cannot go all the way around. Around a colored vertex, the ring of neighbor vertices
    /// must alternate between the two other colors, and an odd closed ring cannot alternate. The
    /// mesh itself is only read here.
    /// </summary>
    void ChangeMeshFan(Mesh i_Mesh, List<MyTriangleGroup> i_ListMyTriangleGroup)
    {
        //Vérifie si chaque vertex ne possède pas plusieurs cercles de triangles qui leur sont associé

        List<InfoAddIndexBuffer> l_ListAddIndexBuffer = new List<InfoAddIndexBuffer>();
        List<InfoVertexTri> l_ListInfoVertexTri = new List<InfoVertexTri>();
        int l_CurrVertex = 0;

        // Builds, for each vertex the group uses, the list of triangles using it, in group order.
        for(int i = 0; i < i_ListMyTriangleGroup.Count; i++) {
            
            MyTriangle l_Tri = i_ListMyTriangleGroup[i].m_Triangle;

            if(!InfoVertexTriExist(l_ListInfoVertexTri,l_Tri.m_Vertex0, ref l_CurrVertex)) {
                l_ListInfoVertexTri.Add(new InfoVertexTri(l_Tri.m_Vertex0, i_ListMyTriangleGroup[i]));
            }
            else {
                l_ListInfoVertexTri[l_CurrVertex].m_ListTriangleGroup.Add(i_ListMyTriangleGroup[i]);
            }

            if(!InfoVertexTriExist(l_ListInfoVertexTri,l_Tri.m_Vertex1, ref l_CurrVertex)) {
                l_ListInfoVertexTri.Add(new InfoVertexTri(l_Tri.m_Vertex1, i_ListMyTriangleGroup[i]));
            }
            else {
                l_ListInfoVertexTri[l_CurrVertex].m_ListTriangleGroup.Add(i_ListMyTriangleGroup[i]);
            }

            if(!InfoVertexTriExist(l_ListInfoVertexTri,l_Tri.m_Vertex2, ref l_CurrVertex)) {
                l_ListInfoVertexTri.Add(new InfoVertexTri(l_Tri.m_Vertex2, i_ListMyTriangleGroup[i]));    
            }
            else {
                l_ListInfoVertexTri[l_CurrVertex].m_ListTriangleGroup.Add(i_ListMyTriangleGroup[i]);
            }
        }
        
        foreach(InfoVertexTri l_InfoVertexTri in l_ListInfoVertexTri) {

            // Example: a vertex with 5 triangles whose link walk returns to the start after 5
            // steps qualifies. Counts of 1, 4 or 6 never do.
            if(l_InfoVertexTri.m_ListTriangleGroup.Count != 1 &&
               l_InfoVertexTri.m_ListTriangleGroup.Count % 2 != 0 &&
               IsTrianglesAroundVertex(l_InfoVertexTri.m_ListTriangleGroup[0], l_InfoVertexTri.m_ListTriangleGroup.Count, l_InfoVertexTri.m_Vertex)) {

                // The vertex's corner in the first triangle picks the corner to copy, always the
                // next one round. A vertex at corner 0 copies corner 1 and cuts edges 0 (v0-v1)
                // and 1 (v1-v2), the two edges touching corner 1. The corner is read from the
                // sub-mesh index buffer, which still matches MyTriangle at this stage.
                if(i_Mesh.triangles[l_InfoVertexTri.m_ListTriangleGroup[0].m_Triangle.m_OrigineIndex + 0] == l_InfoVertexTri.m_Vertex) {
                    
                    l_ListAddIndexBuffer.Add(new InfoAddIndexBuffer(l_InfoVertexTri.m_ListTriangleGroup[0], 1)); 
                    
                    // Both sides of each cut are cleared: UnWeld removes the neighbor's link back,
                    // then this triangle's own two slots are nulled.
                    UnWeld(l_InfoVertexTri.m_ListTriangleGroup[0],l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord0);
                    UnWeld(l_InfoVertexTri.m_ListTriangleGroup[0],l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord1);
                    
                    l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord0 = null;
                    l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord1 = null;

                }
                else if(i_Mesh.triangles[l_InfoVertexTri.m_ListTriangleGroup[0].m_Triangle.m_OrigineIndex + 1] == l_InfoVertexTri.m_Vertex) {
                    
                    l_ListAddIndexBuffer.Add(new InfoAddIndexBuffer(l_InfoVertexTri.m_ListTriangleGroup[0], 2)); 
                    
                    UnWeld(l_InfoVertexTri.m_ListTriangleGroup[0],l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord1);
                    UnWeld(l_InfoVertexTri.m_ListTriangleGroup[0],l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord2);
                    
                    l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord1 = null;
                    l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord2 = null;
                    
                }
                else if(i_Mesh.triangles[l_InfoVertexTri.m_ListTriangleGroup[0].m_Triangle.m_OrigineIndex + 2] == l_InfoVertexTri.m_Vertex) {
                    
                    l_ListAddIndexBuffer.Add(new InfoAddIndexBuffer(l_InfoVertexTri.m_ListTriangleGroup[0], 0));
                    
                    UnWeld(l_InfoVertexTri.m_ListTriangleGroup[0],l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord2);
                    UnWeld(l_InfoVertexTri.m_ListTriangleGroup[0],l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord0);
                    
                    l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord2 = null;
                    l_InfoVertexTri.m_ListTriangleGroup[0].m_GBord0 = null;
                    
                }
            }
        }

        // One list per group, in group order, added even when empty.
        m_ListAddIndexBuffer.Add(l_ListAddIndexBuffer);
    }

    /// <summary>
    /// Clears the first of i_Next's three links that points back to i_Curr. A null i_Next is
    /// ignored.
    /// </summary>
    void UnWeld(MyTriangleGroup i_Curr, MyTriangleGroup i_Next)
    {
        if(i_Next != null) {
            if(i_Next.m_GBord0 == i_Curr) {
                i_Next.m_GBord0 = null;
            }
            else if(i_Next.m_GBord1 == i_Curr) {
                i_Next.m_GBord1 = null;
            }
            else if(i_Next.m_GBord2 == i_Curr) {
                i_Next.m_GBord2 = null;
            }
        }
    }

    /// <summary>
    /// Linear lookup of a vertex in the per-vertex list. i_FindIndex gets its position, or -1 when
    /// absent, in which case the caller appends a new entry.
    /// </summary>
    bool InfoVertexTriExist(List<InfoVertexTri> i_ListInfoVertexTri, int i_Vertex, ref int i_FindIndex)
    {
        for(int i = 0; i < i_ListInfoVertexTri.Count; i++) {
     
            if(i_ListInfoVertexTri[i].m_Vertex == i_Vertex) {
                i_FindIndex = i;
                return true;
            }
        }

        i_FindIndex = -1;

        return false;
    }

    /// <summary>
    /// Tests whether following one link slot from the start triangle returns to it in exactly
    /// i_NumTriangles steps. The slot is chosen by the vertex's corner in the start triangle, and
    /// that same slot is followed on every triangle along the way. A null link at any step gives
    /// false. Passing the start early does not end the walk; only the triangle reached by the last
    /// step counts.
    /// </summary>
    bool IsTrianglesAroundVertex(MyTriangleGroup i_TriangleGroup, int i_NumTriangles, int i_Vertex)
    {
        MyTriangleGroup l_CurrTriangleGroup = i_TriangleGroup;;

        if(i_TriangleGroup.m_Triangle.m_Vertex0 == i_Vertex) {
            
            // Example with three triangles A, B, C linked A to B to C to A: the third step lands
            // on A, so the result is true.
            for(int i = 0; i < i_NumTriangles; i++) {
                
                if(l_CurrTriangleGroup.m_GBord0 == null) {
                    return false;
                }

                l_CurrTriangleGroup = l_CurrTriangleGroup.m_GBord0;

                if(i == i_NumTriangles - 1 && i_TriangleGroup == l_CurrTriangleGroup) {
                    return true;
                }
            }  

            return false; 
        }
        else if(i_TriangleGroup.m_Triangle.m_Vertex1 == i_Vertex) {
            
            for(int i = 0; i < i_NumTriangles; i++) {

                if(l_CurrTriangleGroup.m_GBord1 == null) {
                    return false;
                }

                l_CurrTriangleGroup = l_CurrTriangleGroup.m_GBord1;

                if(i == i_NumTriangles - 1 && i_TriangleGroup == l_CurrTriangleGroup) {
                    return true;
                }
            }

            return false;  
        }
        else {
            // Reached for corner 2, and also for a vertex the start triangle does not contain.
            for(int i = 0; i < i_NumTriangles; i++) {

                if(l_CurrTriangleGroup.m_GBord2 == null) {
                    return false;
                }

                l_CurrTriangleGroup = l_CurrTriangleGroup.m_GBord2;

                if(i == i_NumTriangles - 1 && i_TriangleGroup == l_CurrTriangleGroup) {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Copies the sub-mesh into i_MeshChange and applies every group's pending corner copies. Each
    /// copy gets the next number after the original vertices and copies of that corner's
    /// attributes. Its index-buffer slot and MyTriangle corner are then redirected to it. Example:
    /// 100 vertices and two pending copies give new vertices 100 and 101, with a color list 102
    /// entries long, all uncolored.
    /// </summary>
    void CreateNewVertexIndexBuffer(Mesh i_Mesh, MeshVertices i_MeshChange)
    {
        int l_Changed = 0;
        int l_TotalLength = i_Mesh.triangles.Length;
        List<InfoAddIndexBuffer> l_AllInfo = new List<InfoAddIndexBuffer>();

        foreach(List<InfoAddIndexBuffer> l_ListAddIndexBuffer in m_ListAddIndexBuffer) {
            foreach(InfoAddIndexBuffer l_InfoAddIndexBuffer in l_ListAddIndexBuffer) {
                l_AllInfo.Add(l_InfoAddIndexBuffer);
            }
            l_Changed += l_ListAddIndexBuffer.Count;
        }
        // The final count is the length of the flattened list, the same total the loop summed.
        l_Changed = l_AllInfo.Count;

        i_MeshChange.verts = new List<Vector3>(i_Mesh.vertices);
        i_MeshChange.colors = new List<Color32>();
        // Attributes the source mesh lacks stay null, and every later copy step skips them.
        i_MeshChange.uv1 = (i_Mesh.uv == null || i_Mesh.uv.Length == 0) ? null : new List<Vector2>(i_Mesh.uv);
        i_MeshChange.uv2 = (i_Mesh.uv2 == null || i_Mesh.uv2.Length == 0) ? null : new List<Vector2>(i_Mesh.uv2);
        i_MeshChange.uv3 = (i_Mesh.uv3 == null || i_Mesh.uv3.Length == 0) ? null : new List<Vector2>(i_Mesh.uv3);
        i_MeshChange.uv4 = (i_Mesh.uv4 == null || i_Mesh.uv4.Length == 0) ? null : new List<Vector2>(i_Mesh.uv4);
        i_MeshChange.normals = (i_Mesh.normals == null || i_Mesh.normals.Length == 0) ? null : new List<Vector3>(i_Mesh.normals);
        i_MeshChange.tangents = (i_Mesh.tangents == null || i_Mesh.tangents.Length == 0) ? null : new List<Vector4>(i_Mesh.tangents);
        i_MeshChange.boneWeights = (i_Mesh.boneWeights == null || i_Mesh.boneWeights.Length == 0) ? null : new List<BoneWeight>(i_Mesh.boneWeights);
        i_MeshChange.indexBuffer = new int[l_TotalLength];

        for(int i = 0; i < l_TotalLength; i++) {
            i_MeshChange.indexBuffer[i] = i_Mesh.triangles[i];
        }

        // Colors are sized up front for the original vertices plus the copies appended next, so
        // SetColor can index any of them. They all start uncolored.
        for(int i = 0; i < i_Mesh.vertices.Length + l_Changed; i++) { 
            i_MeshChange.colors.Add(m_ColorZero);
        }

        for(int i = 0; i < l_Changed; i++) {

            // Reads the source buffer, not the copy, so the original vertex number at that corner
            // is used.
            int l_IndexNewVertex = i_Mesh.triangles[l_AllInfo[i].GetIndexBuffer()];

            i_MeshChange.verts.Add(new Vector3(i_Mesh.vertices[l_IndexNewVertex].x, i_Mesh.vertices[l_IndexNewVertex].y, i_Mesh.vertices[l_IndexNewVertex].z));

            if(i_MeshChange.uv1 != null) {
                i_MeshChange.uv1.Add(new Vector2(i_Mesh.uv[l_IndexNewVertex].x,i_Mesh.uv[l_IndexNewVertex].y));
            }
            if(i_MeshChange.uv2 != null) {
                i_MeshChange.uv2.Add(new Vector2(i_Mesh.uv2[l_IndexNewVertex].x,i_Mesh.uv2[l_IndexNewVertex].y));
            }
            if(i_MeshChange.uv3 != null) {
                i_MeshChange.uv3.Add(new Vector2(i_Mesh.uv3[l_IndexNewVertex].x,i_Mesh.uv3[l_IndexNewVertex].y));
            }
            if(i_MeshChange.uv4 != null) {
                i_MeshChange.uv4.Add(new Vector2(i_Mesh.uv4[l_IndexNewVertex].x,i_Mesh.uv4[l_IndexNewVertex].y));
            }
            if(i_MeshChange.normals != null) {
                i_MeshChange.normals.Add(new Vector3(i_Mesh.normals[l_IndexNewVertex].x,i_Mesh.normals[l_IndexNewVertex].y,i_Mesh.normals[l_IndexNewVertex].z));
            }
            if(i_MeshChange.tangents != null) {
                i_MeshChange.tangents.Add(new Vector4(i_Mesh.tangents[l_IndexNewVertex].x,i_Mesh.tangents[l_IndexNewVertex].y,i_Mesh.tangents[l_IndexNewVertex].z,i_Mesh.tangents[l_IndexNewVertex].w));
            }
            if(i_MeshChange.boneWeights != null) {
                BoneWeight l_BoneWeight  = new BoneWeight();
                l_BoneWeight.boneIndex0 = i_Mesh.boneWeights[l_IndexNewVertex].boneIndex0;
                l_BoneWeight.boneIndex1 = i_Mesh.boneWeights[l_IndexNewVertex].boneIndex1;
                l_BoneWeight.boneIndex2 = i_Mesh.boneWeights[l_IndexNewVertex].boneIndex2;
                l_BoneWeight.boneIndex3 = i_Mesh.boneWeights[l_IndexNewVertex].boneIndex3;
                l_BoneWeight.weight0 = i_Mesh.boneWeights[l_IndexNewVertex].weight0;
                l_BoneWeight.weight1 = i_Mesh.boneWeights[l_IndexNewVertex].weight1;
                l_BoneWeight.weight2 = i_Mesh.boneWeights[l_IndexNewVertex].weight2;
                l_BoneWeight.weight3 = i_Mesh.boneWeights[l_IndexNewVertex].weight3;
                 
                i_MeshChange.boneWeights.Add(l_BoneWeight);
            } 
        }

        // Slots are redirected only after all copies exist. New vertex i sits at the original
        // count plus i, matching the order of the appends above.
        for(int i = 0; i < l_Changed; i++) {
            i_MeshChange.indexBuffer[l_AllInfo[i].GetIndexBuffer()] =  i_Mesh.vertices.Length + i;
            l_AllInfo[i].SetChangedVertex(i_Mesh.vertices.Length + i);
        }
    }

    /// <summary>
    /// Detaches a group by giving it fresh copies of every vertex it uses, appended to
    /// i_MeshChange, and rewiring both the MyTriangle corners and the index buffer to them. The
    /// first pass numbers each distinct vertex in order of first appearance. The second pass walks
    /// in the same order and appends a copy when it first meets a vertex, so each appended index
    /// equals its assigned number. Example: with 50 vertices and triangles (7, 8, 9) and (8, 9,
    /// 10), vertices 7, 8, 9 and 10 become 50, 51, 52 and 53.
    /// </summary>
    void CreateVertexMeshIndexBuffer(MeshVertices i_MeshChange, List<MyTriangleGroup> i_TempGroupTriangles)
    {
        int l_Index = 0;
        List<int> l_VertexAlreadyFind = new List<int>();
        List<int> l_VertexToChange = new List<int>();
        List<bool> l_IsTraitated = new List<bool>();

        foreach(MyTriangleGroup l_TriangleGroup in i_TempGroupTriangles) {
           
            if(l_VertexAlreadyFind.IndexOf(l_TriangleGroup.m_Triangle.m_Vertex0) == -1) {
                l_VertexAlreadyFind.Add(l_TriangleGroup.m_Triangle.m_Vertex0);
                l_VertexToChange.Add(i_MeshChange.verts.Count + l_Index);
                l_IsTraitated.Add(false);
                l_Index++;
            }
            if(l_VertexAlreadyFind.IndexOf(l_TriangleGroup.m_Triangle.m_Vertex1) == -1) {
                l_VertexAlreadyFind.Add(l_TriangleGroup.m_Triangle.m_Vertex1);
                l_VertexToChange.Add(i_MeshChange.verts.Count + l_Index);
                l_IsTraitated.Add(false);
                l_Index++;
            }
            if(l_VertexAlreadyFind.IndexOf(l_TriangleGroup.m_Triangle.m_Vertex2) == -1) {
                l_VertexAlreadyFind.Add(l_TriangleGroup.m_Triangle.m_Vertex2);
                l_VertexToChange.Add(i_MeshChange.verts.Count + l_Index);
                l_IsTraitated.Add(false);
                l_Index++;
            }
        
        }

       for(int i = 0; i < i_TempGroupTriangles.Count; i++) {
        int l_CurrVertex0 = i_TempGroupTriangles[i].m_Triangle.m_Vertex0;
        
            if(!l_IsTraitated[l_VertexAlreadyFind.IndexOf(l_CurrVertex0)]) {

                l_IsTraitated[l_VertexAlreadyFind.IndexOf(l_CurrVertex0)] = true;

                i_MeshChange.verts.Add(new Vector3(i_MeshChange.verts[l_CurrVertex0].x, i_MeshChange.verts[l_CurrVertex0].y, i_MeshChange.verts[l_CurrVertex0].z));

                // A copy's starting color depends on the corner slot that first meets it: red at
                // corner 0, green at 1, blue at 2. The next coloring pass clears these before
                // recoloring the group.
                i_MeshChange.colors.Add(m_Red);

                if(i_MeshChange.uv1 != null) {
                    i_MeshChange.uv1.Add(new Vector2(i_MeshChange.uv1[l_CurrVertex0].x,i_MeshChange.uv1[l_CurrVertex0].y));
                }
                if(i_MeshChange.uv2 != null) {
                    i_MeshChange.uv2.Add(new Vector2(i_MeshChange.uv2[l_CurrVertex0].x,i_MeshChange.uv2[l_CurrVertex0].y));
                }
                if(i_MeshChange.uv3 != null) {
                    i_MeshChange.uv3.Add(new Vector2(i_MeshChange.uv3[l_CurrVertex0].x,i_MeshChange.uv3[l_CurrVertex0].y));
                }
                if(i_MeshChange.uv4 != null) {
                    i_MeshChange.uv4.Add(new Vector2(i_MeshChange.uv4[l_CurrVertex0].x,i_MeshChange.uv4[l_CurrVertex0].y));
                }
                if(i_MeshChange.normals != null) {
                    i_MeshChange.normals.Add(new Vector3(i_MeshChange.normals[l_CurrVertex0].x,i_MeshChange.normals[l_CurrVertex0].y,i_MeshChange.normals[l_CurrVertex0].z));
                }
                if(i_MeshChange.tangents != null) {
                    i_MeshChange.tangents.Add(new Vector4(i_MeshChange.tangents[l_CurrVertex0].x,i_MeshChange.tangents[l_CurrVertex0].y,i_MeshChange.tangents[l_CurrVertex0].z,i_MeshChange.tangents[l_CurrVertex0].w));
                }
                if(i_MeshChange.boneWeights != null) {
                    BoneWeight l_BoneWeight  = new BoneWeight();
                    l_BoneWeight.boneIndex0 = i_MeshChange.boneWeights[l_CurrVertex0].boneIndex0;
                    l_BoneWeight.boneIndex1 = i_MeshChange.boneWeights[l_CurrVertex0].boneIndex1;
                    l_BoneWeight.boneIndex2 = i_MeshChange.boneWeights[l_CurrVertex0].boneIndex2;
                    l_BoneWeight.boneIndex3 = i_MeshChange.boneWeights[l_CurrVertex0].boneIndex3;
                    l_BoneWeight.weight0 = i_MeshChange.boneWeights[l_CurrVertex0].weight0;
                    l_BoneWeight.weight1 = i_MeshChange.boneWeights[l_CurrVertex0].weight1;
                    l_BoneWeight.weight2 = i_MeshChange.boneWeights[l_CurrVertex0].weight2;
                    l_BoneWeight.weight3 = i_MeshChange.boneWeights[l_CurrVertex0].weight3;
                 
                    i_MeshChange.boneWeights.Add(l_BoneWeight);
                }                 
            }
            // The old vertex number was read before this write, so the remaining lookups for this
            // triangle still find it.
            i_TempGroupTriangles[i].m_Triangle.m_Vertex0 = l_VertexToChange[l_VertexAlreadyFind.IndexOf(l_CurrVertex0)];
            i_MeshChange.indexBuffer[i_TempGroupTriangles[i].m_Triangle.m_OrigineIndex + 0] = l_VertexToChange[l_VertexAlreadyFind.IndexOf(l_CurrVertex0)];

            int l_CurrVertex1 = i_TempGroupTriangles[i].m_Triangle.m_Vertex1;
            if(!l_IsTraitated[l_VertexAlreadyFind.IndexOf(l_CurrVertex1)]) {

                l_IsTraitated[l_VertexAlreadyFind.IndexOf(l_CurrVertex1)] = true;

                i_MeshChange.verts.Add(new Vector3(i_MeshChange.verts[l_CurrVertex1].x, i_MeshChange.verts[l_CurrVertex1].y, i_MeshChange.verts[l_CurrVertex1].z));

                i_MeshChange.colors.Add(m_Green);

                if(i_MeshChange.uv1 != null) {
                    i_MeshChange.uv1.Add(new Vector2(i_MeshChange.uv1[l_CurrVertex1].x,i_MeshChange.uv1[l_CurrVertex1].y));
                }
                if(i_MeshChange.uv2 != null) {
                    i_MeshChange.uv2.Add(new Vector2(i_MeshChange.uv2[l_CurrVertex1].x,i_MeshChange.uv2[l_CurrVertex1].y));
                }
                if(i_MeshChange.uv3 != null) {
                    i_MeshChange.uv3.Add(new Vector2(i_MeshChange.uv3[l_CurrVertex1].x,i_MeshChange.uv3[l_CurrVertex1].y));
                }
                if(i_MeshChange.uv4 != null) {
                    i_MeshChange.uv4.Add(new Vector2(i_MeshChange.uv4[l_CurrVertex1].x,i_MeshChange.uv4[l_CurrVertex1].y));
                }
                if(i_MeshChange.normals != null) {
                    i_MeshChange.normals.Add(new Vector3(i_MeshChange.normals[l_CurrVertex1].x,i_MeshChange.normals[l_CurrVertex1].y,i_MeshChange.normals[l_CurrVertex1].z));
                }
                if(i_MeshChange.tangents != null) {
                    i_MeshChange.tangents.Add(new Vector4(i_MeshChange.tangents[l_CurrVertex1].x,i_MeshChange.tangents[l_CurrVertex1].y,i_MeshChange.tangents[l_CurrVertex1].z,i_MeshChange.tangents[l_CurrVertex1].w));
                }
                if(i_MeshChange.boneWeights != null) {
                    BoneWeight l_BoneWeight  = new BoneWeight();
                    l_BoneWeight.boneIndex0 = i_MeshChange.boneWeights[l_CurrVertex1].boneIndex0;
                    l_BoneWeight.boneIndex1 = i_MeshChange.boneWeights[l_CurrVertex1].boneIndex1;
                    l_BoneWeight.boneIndex2 = i_MeshChange.boneWeights[l_CurrVertex1].boneIndex2;
                    l_BoneWeight.boneIndex3 = i_MeshChange.boneWeights[l_CurrVertex1].boneIndex3;
                    l_BoneWeight.weight0 = i_MeshChange.boneWeights[l_CurrVertex1].weight0;
                    l_BoneWeight.weight1 = i_MeshChange.boneWeights[l_CurrVertex1].weight1;
                    l_BoneWeight.weight2 = i_MeshChange.boneWeights[l_CurrVertex1].weight2;
                    l_BoneWeight.weight3 = i_MeshChange.boneWeights[l_CurrVertex1].weight3;
                 
                    i_MeshChange.boneWeights.Add(l_BoneWeight);
                }
            }
            i_TempGroupTriangles[i].m_Triangle.m_Vertex1 = l_VertexToChange[l_VertexAlreadyFind.IndexOf(l_CurrVertex1)];
            i_MeshChange.indexBuffer[i_TempGroupTriangles[i].m_Triangle.m_OrigineIndex + 1] = l_VertexToChange[l_VertexAlreadyFind.IndexOf(l_CurrVertex1)];

            int l_CurrVertex2 = i_TempGroupTriangles[i].m_Triangle.m_Vertex2;
            if(!l_IsTraitated[l_VertexAlreadyFind.IndexOf(l_CurrVertex2)]) {

                l_IsTraitated[l_VertexAlreadyFind.IndexOf(l_CurrVertex2)] = true;

                i_MeshChange.verts.Add(new Vector3(i_MeshChange.verts[l_CurrVertex2].x, i_MeshChange.verts[l_CurrVertex2].y, i_MeshChange.verts[l_CurrVertex2].z));

                i_MeshChange.colors.Add(m_Blue);

                if(i_MeshChange.uv1 != null) {
                    i_MeshChange.uv1.Add(new Vector2(i_MeshChange.uv1[l_CurrVertex2].x,i_MeshChange.uv1[l_CurrVertex2].y));
                }
                if(i_MeshChange.uv2 != null) {
                    i_MeshChange.uv2.Add(new Vector2(i_MeshChange.uv2[l_CurrVertex2].x,i_MeshChange.uv2[l_CurrVertex2].y));
                }
                if(i_MeshChange.uv3 != null) {
                    i_MeshChange.uv3.Add(new Vector2(i_MeshChange.uv3[l_CurrVertex2].x,i_MeshChange.uv3[l_CurrVertex2].y));
                }
                if(i_MeshChange.uv4 != null) {
                    i_MeshChange.uv4.Add(new Vector2(i_MeshChange.uv4[l_CurrVertex2].x,i_MeshChange.uv4[l_CurrVertex2].y));
                }
                if(i_MeshChange.normals != null) {
                    i_MeshChange.normals.Add(new Vector3(i_MeshChange.normals[l_CurrVertex2].x,i_MeshChange.normals[l_CurrVertex2].y,i_MeshChange.normals[l_CurrVertex2].z));
                }
                if(i_MeshChange.tangents != null) {
                    i_MeshChange.tangents.Add(new Vector4(i_MeshChange.tangents[l_CurrVertex2].x,i_MeshChange.tangents[l_CurrVertex2].y,i_MeshChange.tangents[l_CurrVertex2].z,i_MeshChange.tangents[l_CurrVertex2].w));
                }
                if(i_MeshChange.boneWeights != null) {
                    BoneWeight l_BoneWeight  = new BoneWeight();
                    l_BoneWeight.boneIndex0 = i_MeshChange.boneWeights[l_CurrVertex2].boneIndex0;
                    l_BoneWeight.boneIndex1 = i_MeshChange.boneWeights[l_CurrVertex2].boneIndex1;
                    l_BoneWeight.boneIndex2 = i_MeshChange.boneWeights[l_CurrVertex2].boneIndex2;
                    l_BoneWeight.boneIndex3 = i_MeshChange.boneWeights[l_CurrVertex2].boneIndex3;
                    l_BoneWeight.weight0 = i_MeshChange.boneWeights[l_CurrVertex2].weight0;
                    l_BoneWeight.weight1 = i_MeshChange.boneWeights[l_CurrVertex2].weight1;
                    l_BoneWeight.weight2 = i_MeshChange.boneWeights[l_CurrVertex2].weight2;
                    l_BoneWeight.weight3 = i_MeshChange.boneWeights[l_CurrVertex2].weight3;
                 
                    i_MeshChange.boneWeights.Add(l_BoneWeight);
                }
            }
            i_TempGroupTriangles[i].m_Triangle.m_Vertex2 = l_VertexToChange[l_VertexAlreadyFind.IndexOf(l_CurrVertex2)];
            i_MeshChange.indexBuffer[i_TempGroupTriangles[i].m_Triangle.m_OrigineIndex + 2] = l_VertexToChange[l_VertexAlreadyFind.IndexOf(l_CurrVertex2)];
        }
    }

    /// <summary>
    /// Gives the triangle starting at OrigineIndex three new vertices, copies of its current
    /// corners colored red, green and blue in corner order, and points its three slots at them. The
    /// old vertices stay as they are for other triangles. Example: with 200 vertices, the corners
    /// become 200, 201 and 202.
    /// </summary>
    void CreateVertexIndexBufferEnd(MeshVertices i_MeshChange, int OrigineIndex)
    {
        int l_Index = i_MeshChange.verts.Count;
        int l_IndexNewVertex = i_MeshChange.indexBuffer[OrigineIndex];

        i_MeshChange.verts.Add(new Vector3(i_MeshChange.verts[l_IndexNewVertex].x, i_MeshChange.verts[l_IndexNewVertex].y, i_MeshChange.verts[l_IndexNewVertex].z));

        i_MeshChange.colors.Add(m_Red);
        
        if(i_MeshChange.uv1 != null) {
            i_MeshChange.uv1.Add(new Vector2(i_MeshChange.uv1[l_IndexNewVertex].x,i_MeshChange.uv1[l_IndexNewVertex].y));
        }
        if(i_MeshChange.uv2 != null) {
            i_MeshChange.uv2.Add(new Vector2(i_MeshChange.uv2[l_IndexNewVertex].x,i_MeshChange.uv2[l_IndexNewVertex].y));
        }
        if(i_MeshChange.uv3 != null) {
            i_MeshChange.uv3.Add(new Vector2(i_MeshChange.uv3[l_IndexNewVertex].x,i_MeshChange.uv3[l_IndexNewVertex].y));
        }
        if(i_MeshChange.uv4 != null) {
            i_MeshChange.uv4.Add(new Vector2(i_MeshChange.uv4[l_IndexNewVertex].x,i_MeshChange.uv4[l_IndexNewVertex].y));
        }
        if(i_MeshChange.normals != null) {
            i_MeshChange.normals.Add(new Vector3(i_MeshChange.normals[l_IndexNewVertex].x,i_MeshChange.normals[l_IndexNewVertex].y,i_MeshChange.normals[l_IndexNewVertex].z));
        }
        if(i_MeshChange.tangents != null) {
            i_MeshChange.tangents.Add(new Vector4(i_MeshChange.tangents[l_IndexNewVertex].x,i_MeshChange.tangents[l_IndexNewVertex].y,i_MeshChange.tangents[l_IndexNewVertex].z,i_MeshChange.tangents[l_IndexNewVertex].w));
        }
        if(i_MeshChange.boneWeights != null) {

            BoneWeight l_BoneWeight  = new BoneWeight();
            l_BoneWeight.boneIndex0 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex0;
            l_BoneWeight.boneIndex1 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex1;
            l_BoneWeight.boneIndex2 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex2;
            l_BoneWeight.boneIndex3 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex3;
            l_BoneWeight.weight0 = i_MeshChange.boneWeights[l_IndexNewVertex].weight0;
            l_BoneWeight.weight1 = i_MeshChange.boneWeights[l_IndexNewVertex].weight1;
            l_BoneWeight.weight2 = i_MeshChange.boneWeights[l_IndexNewVertex].weight2;
            l_BoneWeight.weight3 = i_MeshChange.boneWeights[l_IndexNewVertex].weight3;
                 
            i_MeshChange.boneWeights.Add(l_BoneWeight);
        } 

        // Each corner is redirected only after its copy is made. The next corner's source is then
        // read from its slot, which has not yet been changed.
        i_MeshChange.indexBuffer[OrigineIndex] = l_Index;
        l_Index++;
        l_IndexNewVertex = i_MeshChange.indexBuffer[OrigineIndex+1];

        i_MeshChange.verts.Add(new Vector3(i_MeshChange.verts[l_IndexNewVertex].x, i_MeshChange.verts[l_IndexNewVertex].y, i_MeshChange.verts[l_IndexNewVertex].z));

        i_MeshChange.colors.Add(m_Green);
        
        if(i_MeshChange.uv1 != null) {
            i_MeshChange.uv1.Add(new Vector2(i_MeshChange.uv1[l_IndexNewVertex].x,i_MeshChange.uv1[l_IndexNewVertex].y));
        }
        if(i_MeshChange.uv2 != null) {
            i_MeshChange.uv2.Add(new Vector2(i_MeshChange.uv2[l_IndexNewVertex].x,i_MeshChange.uv2[l_IndexNewVertex].y));
        }
        if(i_MeshChange.uv3 != null) {
            i_MeshChange.uv3.Add(new Vector2(i_MeshChange.uv3[l_IndexNewVertex].x,i_MeshChange.uv3[l_IndexNewVertex].y));
        }
        if(i_MeshChange.uv4 != null) {
            i_MeshChange.uv4.Add(new Vector2(i_MeshChange.uv4[l_IndexNewVertex].x,i_MeshChange.uv4[l_IndexNewVertex].y));
        }
        if(i_MeshChange.normals != null) {
            i_MeshChange.normals.Add(new Vector3(i_MeshChange.normals[l_IndexNewVertex].x,i_MeshChange.normals[l_IndexNewVertex].y,i_MeshChange.normals[l_IndexNewVertex].z));
        }
        if(i_MeshChange.tangents != null) {
            i_MeshChange.tangents.Add(new Vector4(i_MeshChange.tangents[l_IndexNewVertex].x,i_MeshChange.tangents[l_IndexNewVertex].y,i_MeshChange.tangents[l_IndexNewVertex].z,i_MeshChange.tangents[l_IndexNewVertex].w));
        }
        if(i_MeshChange.boneWeights != null) {
            BoneWeight l_BoneWeight  = new BoneWeight();
            l_BoneWeight.boneIndex0 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex0;
            l_BoneWeight.boneIndex1 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex1;
            l_BoneWeight.boneIndex2 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex2;
            l_BoneWeight.boneIndex3 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex3;
            l_BoneWeight.weight0 = i_MeshChange.boneWeights[l_IndexNewVertex].weight0;
            l_BoneWeight.weight1 = i_MeshChange.boneWeights[l_IndexNewVertex].weight1;
            l_BoneWeight.weight2 = i_MeshChange.boneWeights[l_IndexNewVertex].weight2;
            l_BoneWeight.weight3 = i_MeshChange.boneWeights[l_IndexNewVertex].weight3;
                 
            i_MeshChange.boneWeights.Add(l_BoneWeight);
        }

        i_MeshChange.indexBuffer[OrigineIndex+1] = l_Index;
        l_Index++;
        l_IndexNewVertex = i_MeshChange.indexBuffer[OrigineIndex+2];

        i_MeshChange.verts.Add(new Vector3(i_MeshChange.verts[l_IndexNewVertex].x, i_MeshChange.verts[l_IndexNewVertex].y, i_MeshChange.verts[l_IndexNewVertex].z));
        
        i_MeshChange.colors.Add(m_Blue);
        
        if(i_MeshChange.uv1 != null) {
            i_MeshChange.uv1.Add(new Vector2(i_MeshChange.uv1[l_IndexNewVertex].x,i_MeshChange.uv1[l_IndexNewVertex].y));
        }
        if(i_MeshChange.uv2 != null) {
            i_MeshChange.uv2.Add(new Vector2(i_MeshChange.uv2[l_IndexNewVertex].x,i_MeshChange.uv2[l_IndexNewVertex].y));
        }
        if(i_MeshChange.uv3 != null) {
            i_MeshChange.uv3.Add(new Vector2(i_MeshChange.uv3[l_IndexNewVertex].x,i_MeshChange.uv3[l_IndexNewVertex].y));
        }
        if(i_MeshChange.uv4 != null) {
            i_MeshChange.uv4.Add(new Vector2(i_MeshChange.uv4[l_IndexNewVertex].x,i_MeshChange.uv4[l_IndexNewVertex].y));
        }
        if(i_MeshChange.normals != null) {
            i_MeshChange.normals.Add(new Vector3(i_MeshChange.normals[l_IndexNewVertex].x,i_MeshChange.normals[l_IndexNewVertex].y,i_MeshChange.normals[l_IndexNewVertex].z));
        }
        if(i_MeshChange.tangents != null) {
            i_MeshChange.tangents.Add(new Vector4(i_MeshChange.tangents[l_IndexNewVertex].x,i_MeshChange.tangents[l_IndexNewVertex].y,i_MeshChange.tangents[l_IndexNewVertex].z,i_MeshChange.tangents[l_IndexNewVertex].w));
        }
        if(i_MeshChange.boneWeights != null) {
            BoneWeight l_BoneWeight  = new BoneWeight();
            l_BoneWeight.boneIndex0 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex0;
            l_BoneWeight.boneIndex1 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex1;
            l_BoneWeight.boneIndex2 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex2;
            l_BoneWeight.boneIndex3 = i_MeshChange.boneWeights[l_IndexNewVertex].boneIndex3;
            l_BoneWeight.weight0 = i_MeshChange.boneWeights[l_IndexNewVertex].weight0;
            l_BoneWeight.weight1 = i_MeshChange.boneWeights[l_IndexNewVertex].weight1;
            l_BoneWeight.weight2 = i_MeshChange.boneWeights[l_IndexNewVertex].weight2;
            l_BoneWeight.weight3 = i_MeshChange.boneWeights[l_IndexNewVertex].weight3;
                 
            i_MeshChange.boneWeights.Add(l_BoneWeight);
        }

        i_MeshChange.indexBuffer[OrigineIndex+2] = l_Index;
    }

    /// <summary>
    /// Returns true for a missing neighbor or for one whose corners are exactly red, green and blue
    /// in any order, which tells the error pass to drop that link. A miscolored neighbor returns
    /// false and stays linked.
    /// </summary>
    bool IsCutTriangle(MeshVertices i_MeshChange, MyTriangleGroup i_TriangleTest)
    {
        if(i_TriangleTest == null) {
            return true;
        }

        if(!(i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex0) ==  m_Red  &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex1) ==  m_Green &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex2) ==  m_Blue ) &&
                
           !(i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex0) ==  m_Red  &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex1) ==  m_Blue &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex2) ==  m_Green ) &&
               
           !(i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex0) ==  m_Green  &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex1) ==  m_Red &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex2) ==  m_Blue) &&
          
           !(i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex0) ==  m_Green  &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex1) ==  m_Blue &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex2) ==  m_Red ) &&

           !(i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex0) ==  m_Blue  &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex1) ==  m_Red &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex2) ==  m_Green) &&
               
           !(i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex0) ==  m_Blue  &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex1) ==  m_Green &&
            i_MeshChange.GetColor(i_TriangleTest.m_Triangle.m_Vertex2) ==  m_Red )) {

            return false;
        }

        return true;
    }
}
