/*
 * Draws a square line grid on the XZ plane of a referenced transform, using immediate-mode GL
 * after the camera renders. A material is built lazily on first draw and kept in a static field.
 * The spacing, cell count and on/off switch are static, so all instances share them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
 
public class AssetViewerCamera : MonoBehaviour
{
	public static float m_Offset = 1f;
	public static bool m_IsDrawGrid = true;
	public static int m_GridSize = 5;
	public Color m_LineColor = Color.white;
    private static Material lineMaterial;
    [SerializeField] private Transform m_ScenePosition;
	
    /// <summary>
    /// Builds the material once; later calls find it already set and return.
    /// </summary>
    static void CreateLineMaterial()
    {
        if (!lineMaterial)
        {
            // Unity has a built-in shader that is useful for drawing
            // simple colored things.
            var shader = Shader.Find("Hidden/Internal-Colored");
            lineMaterial = new Material(shader);
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            // Turn on alpha blending
            lineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            lineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            lineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
            // Turn off depth writes
            lineMaterial.SetInt("_ZWrite", 0);
        }
    }
    
    /// <summary>
    /// Unity calls this after the camera on this object has rendered, so the grid lines appear over
    /// the scene.
    /// </summary>
    void OnPostRender()
    {
        if(m_IsDrawGrid)
        {
            CreateLineMaterial();
            // set the current material
            lineMaterial.SetPass(0);
            int l_GridSizePlus = m_GridSize + 1;
            // Centres the grid on the origin: with m_GridSize 5, six lines per axis run from -2.5
            // to 2.5, each scaled by m_Offset.
            float l_Half = -l_GridSizePlus * 0.5f + 0.5f;
            
            GL.PushMatrix();
            // set your game object as the origin
            GL.MultMatrix(m_ScenePosition.transform.localToWorldMatrix);
            // draw lines
            GL.Begin(GL.LINES);
            GL.Color(m_LineColor);
            
            // Each pass adds two segments at the same step i, one parallel to X and one parallel
            // to Z.
            for(int i = 0; i < l_GridSizePlus; i++)
            {
                GL.Vertex(new Vector3(l_Half * m_Offset, 0, (l_Half + i) * m_Offset));
                GL.Vertex(new Vector3((l_Half + l_GridSizePlus - 1) * m_Offset, 0, (l_Half + i) * m_Offset));
                
                GL.Vertex(new Vector3((l_Half + i) * m_Offset, 0, l_Half * m_Offset));
                GL.Vertex(new Vector3((l_Half + i) * m_Offset, 0, (l_Half + l_GridSizePlus - 1) * m_Offset));
            }
            
            GL.End();
            GL.PopMatrix();
        }
    }
}
