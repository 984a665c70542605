/*
 * Builds and caches a static set of meshes with one zero-area triangle per cell of a
 * width-by-height grid. GetMeshes reuses the cache when HasMeshes and the stored cell count and
 * width match; otherwise it destroys the old set through Cleanup and splits the cells over meshes
 * built by GetMesh. The fields are static, so all callers share one cache.
 */
using System;
using UnityEngine;

[Serializable]
public class Triangles : MonoBehaviour
{
    [NonSerialized]
    public static Mesh[] meshes;

    [NonSerialized]
    public static int currentTris;

    [NonSerialized]
    public static int currentWidth;

    public static bool HasMeshes()
    {
        // False also when any slot is null, so a partly destroyed set gets rebuilt.
        return((null != meshes) && (0 == Array.FindAll(meshes, item => item == null).Length));
    }

    public static void Cleanup()
    {
        if(null == meshes)
            return;
        
        for(int i = 0; i < meshes.Length; i ++)
        {
            if(null != meshes[i])
            {
                DestroyImmediate(meshes[i]);
                meshes[i] = null;
            }
        }
        
        meshes = null;
    }

    public static Mesh[] GetMeshes(int totalWidth, int totalHeight)
    {
        // The cache is keyed on the cell count and the width, so only the same grid reuses the
        // meshes.
        if(HasMeshes() && (currentTris == totalWidth * totalHeight) && (currentWidth == totalWidth))
            return(meshes);
        
        // DontSave meshes stay in memory until destroyed, so the old set goes first.
        Cleanup();
        
        // Three vertices per triangle, so each mesh holds at most 21666 triangles and stays under
        // 65000 vertices.
        int maxTriCount = 65000 / 3;
        int tris = totalWidth * totalHeight;
        currentTris = tris;
        currentWidth = totalWidth;
        
        // Example: a 200 by 150 grid has 30000 cells, giving two meshes of 21666 and 8334
        // triangles.
        int meshCount = Mathf.CeilToInt(1.0F * tris / (1.0F * maxTriCount));
        meshes = new Mesh[meshCount];
        
        int iter = 0;
        int meshIndex = 0;
        
        for(iter = 0; iter < tris; iter += maxTriCount, meshIndex ++)
        {
            int triCount = Mathf.FloorToInt(Mathf.Clamp(tris - iter, 0, maxTriCount));
            meshes[meshIndex] = GetMesh(triCount, iter, totalWidth, totalHeight);
        }
        
        return(meshes);
    }

    public static Mesh GetMesh(int triCount, int triOffset, int totalWidth, int totalHeight)
    {
        Mesh mesh = new Mesh();
        mesh.hideFlags = HideFlags.DontSave;
        
        var vertices = new Vector3[triCount * 3];
        var uvs = new Vector2[triCount * 3];
        var uv2 = new Vector2[triCount * 3];
        var indices = new int[triCount * 3];
        
        for(int iter = 0; iter < triCount; iter ++)
        {
            int idx = iter * 3;
            var id = triOffset + iter;
            
            // The column and the integer-divided row, scaled to 0..1; id 5 in a 4-wide, 2-high
            // grid gives u 0.25, v 0.5.
            float u = (Mathf.Floor(id % totalWidth) / totalWidth);
            float v = (Mathf.Floor(id / totalWidth) / totalHeight);
            
            // All three corners share this position in the -1..1 range at z 1, so only uv differs
            // per corner while uv2 carries the cell.
            var offset = new Vector3(u * 2 - 1, v * 2 - 1, 1);
            
            vertices[idx + 0] = offset;
            vertices[idx + 1] = offset;
            vertices[idx + 2] = offset;
            
            uvs[idx + 0] = new Vector2(0, 0);
            uvs[idx + 1] = new Vector2(1, 0);
            uvs[idx + 2] = new Vector2(0, 1);
            
            uv2[idx + 0] = new Vector2(u, v);
            uv2[idx + 1] = new Vector2(u, v);
            uv2[idx + 2] = new Vector2(u, v);
            
            indices[idx + 0] = idx + 0;
            indices[idx + 1] = idx + 1;
            indices[idx + 2] = idx + 2;
        }
        
        mesh.vertices = vertices;
        mesh.triangles = indices;
        mesh.uv = uvs;
        mesh.uv2 = uv2;
        
        return(mesh);
    }
}
