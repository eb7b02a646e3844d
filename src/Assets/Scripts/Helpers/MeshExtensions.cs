/*
 * Splits one sub-mesh off a mesh as a standalone mesh. The sub-mesh's triangle indices are
 * renumbered densely in order of first use, and every per-vertex attribute is copied through the
 * same old-index list, so vertex i of the new mesh carries the attributes of old vertex
 * l_OldIndex[i].
 */
using System.Collections.Generic;
using UnityEngine;

public static class MeshExtensions
{
    // Sub-mesh i_Index as a mesh of its own: only the vertices its triangles use, renumbered, with their attributes.
    public static Mesh GetSubmesh(this Mesh i_Mesh, int i_Index)
    {
        int[] l_Triangles = i_Mesh.GetTriangles(i_Index);
        // Example: triangles [4,7,2, 7,9,2] give l_OldIndex [4,7,2,9] and new triangles [0,1,2,
        // 1,3,2].
        Dictionary<int, int> l_NewIndex = new Dictionary<int, int>();
        List<int> l_OldIndex = new List<int>();
        int[] l_NewTriangles = new int[l_Triangles.Length];
        for (int i = 0; i < l_Triangles.Length; i++)
        {
            int l_Index;
            if (!l_NewIndex.TryGetValue(l_Triangles[i], out l_Index))
            {
                l_Index = l_OldIndex.Count;
                l_NewIndex.Add(l_Triangles[i], l_Index);
                l_OldIndex.Add(l_Triangles[i]);
            }
            l_NewTriangles[i] = l_Index;
        }

        Mesh l_Mesh = new Mesh();
        l_Mesh.name = i_Mesh.name + "_" + i_Index;
        l_Mesh.vertices = Pick(i_Mesh.vertices, l_OldIndex);
        l_Mesh.normals = Pick(i_Mesh.normals, l_OldIndex);
        l_Mesh.tangents = Pick(i_Mesh.tangents, l_OldIndex);
        l_Mesh.uv = Pick(i_Mesh.uv, l_OldIndex);
        l_Mesh.uv2 = Pick(i_Mesh.uv2, l_OldIndex);
        l_Mesh.uv3 = Pick(i_Mesh.uv3, l_OldIndex);
        l_Mesh.uv4 = Pick(i_Mesh.uv4, l_OldIndex);
        l_Mesh.colors32 = Pick(i_Mesh.colors32, l_OldIndex);
        l_Mesh.boneWeights = Pick(i_Mesh.boneWeights, l_OldIndex);
        // Bind poses are copied whole because the bone indices inside the picked bone weights keep
        // their old values.
        l_Mesh.bindposes = i_Mesh.bindposes;
        // Triangles are assigned after the vertices, since Unity checks triangle indices against
        // the current vertex count.
        l_Mesh.triangles = l_NewTriangles;
        return l_Mesh;
    }

    // An attribute the mesh lacks (empty array) stays empty.
    private static T[] Pick<T>(T[] i_Values, List<int> i_Indices)
    {
        if (i_Values == null || i_Values.Length == 0)
        {
            return new T[0];
        }
        T[] l_Result = new T[i_Indices.Count];
        for (int i = 0; i < i_Indices.Count; i++)
        {
            l_Result[i] = i_Values[i_Indices[i]];
        }
        return l_Result;
    }
}
