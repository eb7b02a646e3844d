/*
 * Paints landscaping cell feedback into a mask texture and tints the floor meshes with vertex
 * colours. Callers set permanent, positive or negative cell lists, and each rewrite clears the
 * pixel buffer, stamps those lists in a fixed order and uploads the buffer to the texture. A
 * change of landscaping state wipes all cells and switches the floor material's decal toggle. The
 * buffer and texture size are only set in Start, so rewrites must come after it.
 */
using UnityEngine;
using System.Collections.Generic;

public class LandscapingGrid : Singleton<LandscapingGrid>
{
    public const int PIXEL_SCALE = 4;
    public const int DIFFERENCE_PIXEL_ON_DRAG = 1;
    public Texture2D m_MaskTexture;
    public MeshRenderer m_Floor;
    public MeshFilter[] m_FloorExtensions;

    public float m_Angle = 0;
    public Gradient m_VertexColor;

    List<Cell> m_PermanentCells = new List<Cell>();
    List<Cell> m_PositiveCells = new List<Cell>();
    List<Cell> m_NegativeCells = new List<Cell>();

    int m_Width = 0;
    int m_Height = 0;
    Color32 m_OnPositive;
    Color32 m_OnNegative;
    Color32 m_OnBlocked;
    Color32 m_Off;
    /// <summary>
    /// Pixel buffer of m_Width * m_Height entries, indexed x + y * m_Width, pushed to m_MaskTexture
    /// on every rewrite.
    /// </summary>
    Color32[] m_Colors;

    public override void Awake()
    {
        base.Awake();

        m_OnPositive = Color.blue;
        m_OnNegative = Color.red;
        m_OnBlocked = Color.green;
        m_Off = Color.black;

        SetupVertexColor();
    }

    void Start()
    {
        // Get dimensions from the grid
        m_Width = GridController.m_GridWidth * PIXEL_SCALE + PIXEL_SCALE;
        // The extra PIXEL_SCALE adds one cell of pixels per axis, e.g. a 10x8 grid gives 44x36
        // pixels.
        m_Height = GridController.m_GridHeight * PIXEL_SCALE + PIXEL_SCALE;

        // Initialize color buffer
        m_Colors = new Color32[m_Width * m_Height];
        // The texture is resized to the buffer's size so that SetPixels32 receives exactly one
        // colour per pixel.
        m_MaskTexture.Resize(m_Width, m_Height);

        RewriteTexture();

        LandscapingManager.Instance.m_OnStateChanged += StateChanged;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // The manager is only touched while it still exists, so the handler is not unsubscribed
        // from a destroyed manager.
        if (LandscapingManager.Exists())
        {
            LandscapingManager.Instance.m_OnStateChanged -= StateChanged;
        }
    }

    #region User actions

    public void SetPermanentCells(List<Cell> i_Positions, bool i_Rewrite = true)
    {
        // The caller's list is stored as it is, so a later ClearCells also empties that list.
        m_PermanentCells = i_Positions;

        if (i_Rewrite)
        {
            RewriteTexture();
        }
    }

    public void SetTemporaryCells(List<Cell> i_Positions, bool i_NegativeFeedback, bool i_Rewrite = true)
    {
        
        // After this, only one of the two temporary lists holds cells, so positive and negative
        // feedback never show together.
        if (i_NegativeFeedback)
        {
            m_PositiveCells.Clear();
            m_NegativeCells.Clear();
            m_NegativeCells.AddRange(i_Positions);
        }
        else
        {
            m_PositiveCells.Clear();
            m_NegativeCells.Clear();
            m_PositiveCells.AddRange(i_Positions);
        }

        if (i_Rewrite)
        {
            RewriteTexture();
        }
    }

    public void ClearCells(bool i_Rewrite = true)
    {
        m_PermanentCells.Clear();
        m_NegativeCells.Clear();
        m_PositiveCells.Clear();

        if (i_Rewrite)
        {
            RewriteTexture();
        }
    }
    #endregion

    #region Internal 
    void StateChanged(InteractionState i_Interaction, DrawState i_Draw)
    {
        ClearCells(true);

        // The decal is switched off on the shared material while placing decorations or obstacles,
        // which affects every renderer using it.
        if (i_Interaction == InteractionState.PlacingDecorations || i_Interaction == InteractionState.PlacingObstacles)
        {
            m_Floor.sharedMaterial.SetFloat("_DecalToggle", 0);
        }
        else
        {
            m_Floor.sharedMaterial.SetFloat("_DecalToggle", 1);
        }
    }

    void RewriteTexture()
    {
        // Set all to blank
        for (int x = 0; x < m_Width; ++x)
        {
            for (int y = 0; y < m_Height; ++y)
            {
                m_Colors[x + y * m_Width] = m_Off;
            }
        }

        // Lists are stamped in order permanent, negative, positive, so where they overlap,
        // positive feedback wins.
        foreach (Cell location in m_PermanentCells)
        {
            SetCellColor(location, m_OnBlocked);
        }

        foreach (Cell location in m_NegativeCells)
        {
            SetCellColor(location, m_OnNegative, true);
        }

        foreach (Cell location in m_PositiveCells)
        {
            SetCellColor(location, m_OnPositive, true);
        }

        m_MaskTexture.SetPixels32(m_Colors);
        m_MaskTexture.Apply();
    }

    void SetCellColor(Cell i_Cell, Color32 i_Color, bool i_ApplyPixelDiff = false)
    {
        // Temporary cells grow by one pixel on each side: offsets run from -1 to 4, a 6x6 block
        // instead of 4x4.
        int from = i_ApplyPixelDiff ? -DIFFERENCE_PIXEL_ON_DRAG : 0;
        int to = i_ApplyPixelDiff ? DIFFERENCE_PIXEL_ON_DRAG : 0;


        if (i_Cell.x >= 0 && i_Cell.y >= 0 && i_Cell.x < m_Width && i_Cell.y < m_Height)
        {
            // Cell x selects texture rows and cell y selects columns. For a 44-pixel width, cell
            // (2,3) gives root 3*4 + 2*4*44 = 364.
            int root = i_Cell.y * PIXEL_SCALE + i_Cell.x * PIXEL_SCALE * m_Width;
            for (int yOffset = from; yOffset < PIXEL_SCALE + to; ++yOffset)
            {
                for (int xOffset = from; xOffset < PIXEL_SCALE + to; ++xOffset)
                {
                    int index = root + xOffset + yOffset * m_Width;
                    int column = i_Cell.y * PIXEL_SCALE + xOffset;
                    // The column check stops the widened block from wrapping into the next row at
                    // the texture edges.
                    if (index < m_Colors.Length && index >= 0 && column >= 0 && column < m_Width)
                    {
                        m_Colors[index] = i_Color;
                    }
                }
            }
        }
    }

    public void SetupVertexColor()
    {
        // A new Bounds starts at the origin with zero size, so the combined bounds always include
        // the origin.
        Bounds bounds = new Bounds();
        foreach (MeshFilter floor in m_FloorExtensions)
        {
            bounds.Encapsulate(floor.sharedMesh.bounds);
        }

        foreach (MeshFilter floor in m_FloorExtensions)
        {
            Mesh mesh = floor.sharedMesh;
            Color[] vertColor = new Color[mesh.vertices.Length];
            float squareSize = bounds.size.x;
            
            for (int i = 0; i < mesh.vertices.Length; ++i)
            {
                Vector3 vert = mesh.vertices[i];
                vert = Quaternion.AngleAxis(m_Angle, Vector3.up) * vert;

                vert.x += squareSize / 2;
                vert.z += squareSize / 2;
                // A vertex at the origin, after the shift by half the width, has x + z equal to
                // squareSize, so it gets 0.5, the middle of the gradient.
                float val = 1 - Mathf.Abs(vert.x + vert.z) / squareSize + .5f;
                
                vertColor[i] = m_VertexColor.Evaluate(val);
            }

            mesh.colors = vertColor;
        }
    }
    #endregion
}
