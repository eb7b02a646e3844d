/*
 * Binds the asset viewer's UI controls to the viewer: handlers on sliders, dropdowns, toggles and
 * buttons pass choices to the AssetViewerManager instance, to static settings on
 * AssetViewerManager and AssetViewerCamera, or straight to the shared wire material. Several
 * handlers read shared state rather than their arguments: the rotation axis index in
 * AssetViewerManager.m_SelectRotation, the sprite shown on the play button, and each panel's
 * blocksRaycasts flag. SetDataInfo takes a position whose z it shows as zoom. Start puts every
 * control and setting into its first state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AssetViewerWindow : MonoBehaviour
{
    #region Structures
    /// <summary>
    /// Pairs a menu panel's CanvasGroup with the Image of the button for that panel; both fields
    /// are references, so a copy of the struct still edits the same components, as the loop in
    /// Start relies on.
    /// </summary>
    [Serializable]
    private struct AssetViewerPanelInfos
    {
        public CanvasGroup canvas;
        public Image image;
    }
    #endregion Structures

    #region Members Editor Visibility

    // Debug
    [Header("Debug")]
    public Text m_DebugLabel = null;

    // Collider
    [Header("Collision")]
    public RectTransform[] m_ListColliderRect;

    // Rotation
    [Header("Rotation")]
    public Slider m_RotationSlider;
    public Image m_RotationSliderBG;
    public Image m_RotationSliderFill;
    public Image m_RotationSliderHandle;

    // Panels
    [Header("Panels")]
    [SerializeField]
    private AssetViewerPanelInfos[] m_MenusGroups;

    // Settings
    [Header("Settings")]
    public Dropdown m_DropdownRotation;
    public Dropdown m_DropdownGridColor;
    public Dropdown m_DropdownGridSize;
    public Dropdown m_DropdownGridGranule;
    public Toggle m_ToggleInfos;

    // Shaders
    [Header("Shaders")]
    public Dropdown m_DropdownShader;
    public Dropdown m_DropdownWireColor;
    public Toggle m_ToggleWire;
    public Toggle m_ToggleOnlyWire;
    public Dropdown m_DropdownBGColor;

    // Animation
    [Header("Animation")]
    public Dropdown m_DropdownAnimationName;
    public EventButton m_PlayAnimation;
    public EventButton m_StopAnimation;
    public Image m_ImagePlayPause;
    public Sprite m_IconPlay;
    public Sprite m_IconPause;

    // Infos
    [Header("Infos")]
    public CanvasGroup m_Infos;
    public Text m_PositionLabel = null;
    public Text m_ZoomLabel = null;
    public Text m_TitleRotationLabel = null;
    public Text m_RotationLabel = null;

    // Wire
    [Header("Wire Material")]
    public Material m_WireMaterial;

    [Header("Manager")]
    [SerializeField]
    private AssetViewerManager m_AssetViewerManager;

    // Colors
    private Color m_ActiveColor = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// Tint for the buttons of closed panels; the open panel's button gets m_ActiveColor instead.
    /// </summary>
    private Color m_DeActiveColor = new Color(1f, 1f, 1f, 0.4f);
    private Color m_SteelBlueColor = new Color(0.27450982f, 0.50980395f, 0.7058824f, 1f);
    #endregion Members Editor Visibility

    #region Events

    // Slider
    public void SetActiveSliderRotation(bool isActive)
    {
        // Disabling the component stops input; the branches below only change alpha and keep each
        // image's RGB, so a disabled slider fades (0.05 for track and fill, 0.2 for the handle)
        // and returns to full opacity when enabled again.
        m_RotationSlider.enabled = isActive;

        if (isActive == false)
        {
            m_RotationSliderBG.color = new Color(m_RotationSliderBG.color.r, m_RotationSliderBG.color.g, m_RotationSliderBG.color.b, 0.05f);
            m_RotationSliderFill.color = new Color(m_RotationSliderFill.color.r, m_RotationSliderFill.color.g, m_RotationSliderFill.color.b, 0.05f);
            m_RotationSliderHandle.color = new Color(m_RotationSliderHandle.color.r, m_RotationSliderHandle.color.g, m_RotationSliderHandle.color.b, 0.20f);
        }
        else
        {
            m_RotationSliderBG.color = new Color(m_RotationSliderBG.color.r, m_RotationSliderBG.color.g, m_RotationSliderBG.color.b, 1f);
            m_RotationSliderFill.color = new Color(m_RotationSliderFill.color.r, m_RotationSliderFill.color.g, m_RotationSliderFill.color.b, 1f);
            m_RotationSliderHandle.color = new Color(m_RotationSliderHandle.color.r, m_RotationSliderHandle.color.g, m_RotationSliderHandle.color.b, 1f);
        }
    }

    public void SetDataInfo(Vector3 i_Position)
    {
        // Labels are only refreshed while the infos toggle is on; otherwise they keep their last
        // text.
        if (m_ToggleInfos.isOn)
        {
            // x and y are shown with two decimals and z separately as zoom, e.g. (1.234, -2, 7.5)
            // gives "(1.23, -2.00)" and "7.50".
            m_PositionLabel.text = "(" + i_Position.x.ToString("F2") + ", " + i_Position.y.ToString("F2") + ")";
            m_ZoomLabel.text = i_Position.z.ToString("F2");

            // The title follows the rotation dropdown: index 0 is X, 1 is Y, 2 is Z; any other
            // index leaves the previous title.
            switch (m_DropdownRotation.value)
            {
                case 0:
                    m_TitleRotationLabel.text = "Rotation X:";
                    break;

                case 1:
                    m_TitleRotationLabel.text = "Rotation Y:";
                    break;

                case 2:
                    m_TitleRotationLabel.text = "Rotation Z:";
                    break;
            }
            // The slider value is scaled by -360 to give degrees, so a value of 0.25 reads
            // "-90.00".
            m_RotationLabel.text = (m_RotationSlider.value * -360).ToString("F2");
        }
    }

    #region Settings

    public void OnNormalizedModel(bool isOn)
    {
        AssetViewerManager.m_IsNormalizeModel = isOn;
        // Changing this flag re-initialises the manager through Rebuild rather than only storing
        // the value.
        Rebuild();
    }

    public void OnModelPivot(bool isOn)
    {
        AssetViewerManager.m_IsModelPivot = isOn;

        // After the flag is stored, the current slider value is sent again to the axis picked by
        // m_SelectRotation (0 X, 1 Y, 2 Z), so the model is re-rotated without the slider moving;
        // other indices send nothing.
        switch (AssetViewerManager.m_SelectRotation)
        {
            case 0:
                m_AssetViewerManager.RotationX(m_RotationSlider.value);
                break;

            case 1:
                m_AssetViewerManager.RotationY(m_RotationSlider.value);
                break;

            case 2:
                m_AssetViewerManager.RotationZ(m_RotationSlider.value);
                break;
        }
    }

    #endregion Settings

    #region Animation

    public void SetAnimationName(List<string> i_ListName)
    {
        // Options are rebuilt from scratch on every call, so names from a previous list never
        // remain.
        m_DropdownAnimationName.options.Clear();

        if (i_ListName != null)
        {
            foreach (string animationName in i_ListName)
            {
                m_DropdownAnimationName.options.Add(new Dropdown.OptionData(animationName));
            }
            // Selecting index 0 and writing the caption directly keeps the shown text in step with
            // the new list.
            m_DropdownAnimationName.value = 0;
            m_DropdownAnimationName.captionText.text = i_ListName[0];
            m_DropdownAnimationName.enabled = true;
            m_PlayAnimation.disabled = false;
            m_StopAnimation.disabled = false;
        }
        else
        {
            // A null list means no animations: the caption is blanked and the dropdown and both
            // buttons are disabled.
            m_DropdownAnimationName.captionText.text = string.Empty;
            m_DropdownAnimationName.enabled = false;
            m_PlayAnimation.disabled = true;
            m_StopAnimation.disabled = true;
        }
        // The play button always returns to the Play icon, which OnClickPlayAnimation reads as the
        // stopped or paused state.
        m_ImagePlayPause.sprite = m_IconPlay;
    }

    public void OnClickPlayAnimation()
    {
        // Play/pause state is not stored separately; it is taken from the sprite currently shown.
        // Showing Play means the click starts the selected animation and switches to Pause;
        // showing Pause means the click pauses and switches back.
        if (m_ImagePlayPause.sprite == m_IconPlay)
        {
            m_AssetViewerManager.PlayAnimation(m_DropdownAnimationName.value);
            m_ImagePlayPause.sprite = m_IconPause;
        }
        else
        {
            m_AssetViewerManager.PauseAnimation();
            m_ImagePlayPause.sprite = m_IconPlay;
        }
    }

    public void OnClickStopAnimation()
    {
        m_AssetViewerManager.StopAnimation();
        // Resetting the icon makes the next play click call PlayAnimation rather than
        // PauseAnimation.
        m_ImagePlayPause.sprite = m_IconPlay;
    }

    public void OnValueChangeAnimation(int id)
    {
        m_AssetViewerManager.ChangeAnimation(id);
    }

    #endregion Animation

    #region Infos

    public void OnToggleInfos(bool isOn)
    {
        // The panel is hidden only through alpha and interactable; its objects stay active.
        m_Infos.alpha = isOn ? 1f : 0f;
        m_Infos.interactable = isOn;
    }

    #endregion Infos

    #region Background

    public void OnClickBackground(bool isOn)
    {
        m_AssetViewerManager.m_Background.SetActive(isOn);
    }

    public void OnClickGrid(bool isOn)
    {
        // Stored in a static field, so it applies to every AssetViewerCamera rather than one
        // instance.
        AssetViewerCamera.m_IsDrawGrid = isOn;
    }

    #endregion Background

    #region Rotation

    public void OnValueChangeKindRotation(int id)
    {
        // ResetRotation runs while the old axis index is still set, before the new index is
        // stored.
        m_AssetViewerManager.ResetRotation();
        AssetViewerManager.m_SelectRotation = id;
    }

    public void OnValueChangeSizeGrid(int id)
    {
        // The size comes from the dropdown caption rather than the index, so each grid-size option
        // text must be a plain integer; a non-numeric option makes int.Parse throw
        // FormatException.
        AssetViewerCamera.m_GridSize = int.Parse(m_DropdownGridSize.captionText.text);
    }

    public void OnValueChangeGranuleGrid(int id)
    {
        // Parsed with the invariant culture, so an option such as "0.5" reads as one half whatever
        // the system locale.
        AssetViewerCamera.m_Offset = float.Parse(m_DropdownGridGranule.captionText.text, System.Globalization.CultureInfo.InvariantCulture);
    }

    public void OnChangeValueAngle(float value)
    {
        // Routes the slider value to the axis chosen in the rotation dropdown; indices outside 0
        // to 2 ignore the change.
        switch (AssetViewerManager.m_SelectRotation)
        {
            case 0:
                m_AssetViewerManager.RotationX(value);
                break;

            case 1:
                m_AssetViewerManager.RotationY(value);
                break;

            case 2:
                m_AssetViewerManager.RotationZ(value);
                break;
        }
        
    }
    #endregion Rotation

    #region Shaders

    public void OnValueChangeShader(int id)
    {
        m_AssetViewerManager.ChangeAllShader(id);
    }
    #endregion Shaders

    public void OnClickShowButton(int buttonId)
    {
        // Works as a toggle with at most one open panel, using blocksRaycasts as the open flag:
        // every panel other than the clicked one is closed, and the clicked one is closed if
        // already open, else opened. E.g. with panel 1 open, clicking 1 closes all; clicking 2
        // opens 2 and closes 1.
        for (int i = 0; i < m_MenusGroups.Length; ++i)
        {
          if (i != buttonId || m_MenusGroups[i].canvas.blocksRaycasts)
            {
                m_MenusGroups[i].canvas.blocksRaycasts = false;
                m_MenusGroups[i].canvas.alpha = 0f;
                m_MenusGroups[i].image.color = m_DeActiveColor;
            }
            else
            {
                m_MenusGroups[i].canvas.blocksRaycasts = true;
                m_MenusGroups[i].canvas.alpha = 1f;
                m_MenusGroups[i].image.color = m_ActiveColor;
            }
        }
    }

    public void OnClickShowAnimation()
    {
        m_AssetViewerManager.ShowAnimationName(false);
    }

    public void OnClickWireFrame(bool isOn)
    {
        // Only the wire overlay is switched; the mesh shader stays as the wire-only toggle left
        // it.
        foreach (AssetEllements element in m_AssetViewerManager.ListAssetEllements)
        {
            element.ShowWireMeshShader(isOn);
        }
    }

    public void OnClickOnlyWireFrame(bool isOn)
    {
        if (isOn)
        {
            // Wire-only mode raises the shared material's wire alpha, hides every element's mesh
            // shader, then shows the wire on all of them.
            m_WireMaterial.SetFloat("_V_WIRE_Alpha", 0.2f);

            foreach (AssetEllements element in m_AssetViewerManager.ListAssetEllements)
            {
                element.ShowMeshShader(false);
            }

            foreach (AssetEllements element in m_AssetViewerManager.ListAssetEllements)
            {
                element.ShowWireMeshShader(true);
            }
        }
        else
        {
            // Leaving wire-only mode zeroes the wire alpha and restores the meshes; the wire
            // overlay stays if the separate wire toggle is on and is hidden otherwise.
            m_WireMaterial.SetFloat("_V_WIRE_Alpha", 0f);

            foreach (AssetEllements element in m_AssetViewerManager.ListAssetEllements)
            {
                element.ShowMeshShader(true);
            }

            if (m_ToggleWire.isOn == false)
            {
                foreach (AssetEllements element in m_AssetViewerManager.ListAssetEllements)
                {
                    element.ShowWireMeshShader(false);
                }
            }
        }
    }

    public void OnChangeWireColor(int id)
    {
        // The colour is set on the shared wire material, so every element using it changes at
        // once; ids outside 0 to 4 leave the colour unchanged.
        switch (id)
        {
            case 0:
                m_WireMaterial.SetColor("_V_WIRE_Color", Color.black);
                break;

            case 1:
                m_WireMaterial.SetColor("_V_WIRE_Color", Color.white);
                break;

            case 2:
                m_WireMaterial.SetColor("_V_WIRE_Color", Color.red);
                break;

            case 3:
                m_WireMaterial.SetColor("_V_WIRE_Color", Color.green);
                break;

            case 4:
                m_WireMaterial.SetColor("_V_WIRE_Color", Color.blue);
                break;
        }
    }

    public void OnChangeBGColor(int id)
    {
        // Ids 0 to 5 choose the camera background colour; any other id keeps the current one.
        switch (id)
        {
            case 0:
                m_AssetViewerManager.m_ViewerCameraBackGround.backgroundColor = Color.black;
                break;

            case 1:
                m_AssetViewerManager.m_ViewerCameraBackGround.backgroundColor = Color.white;
                break;

            case 2:
                m_AssetViewerManager.m_ViewerCameraBackGround.backgroundColor = Color.red;
                break;

            case 3:
                m_AssetViewerManager.m_ViewerCameraBackGround.backgroundColor = Color.green;
                break;

            case 4:
                m_AssetViewerManager.m_ViewerCameraBackGround.backgroundColor = Color.blue;
                break;

            case 5:
                m_AssetViewerManager.m_ViewerCameraBackGround.backgroundColor = m_SteelBlueColor;
                break;
        }
    }

    public void OnChangeLineColor(int id)
    {
        // Same id-to-colour mapping as the background list, written to the viewer camera's line
        // colour.
        switch (id)
        {
            case 0:
                m_AssetViewerManager.m_AssetViewerCamera.m_LineColor = Color.black;
                break;

            case 1:
                m_AssetViewerManager.m_AssetViewerCamera.m_LineColor = Color.white;
                break;

            case 2:
                m_AssetViewerManager.m_AssetViewerCamera.m_LineColor = Color.red;
                break;

            case 3:
                m_AssetViewerManager.m_AssetViewerCamera.m_LineColor = Color.green;
                break;

            case 4:
                m_AssetViewerManager.m_AssetViewerCamera.m_LineColor = Color.blue;
                break;

            case 5:
                m_AssetViewerManager.m_AssetViewerCamera.m_LineColor = m_SteelBlueColor;
                break;
        }
    }

    private void Rebuild()
    {
        // The settings' active-list string is cleared before Init runs, so Init starts without the
        // previous value.
        m_AssetViewerManager.m_AssetViewerSettings.m_ListActive = string.Empty;
        m_AssetViewerManager.Init();
    }
    #endregion Events

    #region Runtime
    // Use this for initialization
    protected void Start()
    {
        // Setting a Dropdown's value from code invokes its onValueChanged listeners when the value
        // changes, so any handlers wired to these dropdowns may also run here; the static next to
        // each assignment is set directly as well.
        m_DropdownRotation.value = 1;    // Correspond a RotationY
        AssetViewerManager.m_SelectRotation = 1;

        // Each grid static gets a starting value next to the dropdown index that displays it.
        AssetViewerCamera.m_GridSize = 5;
        m_DropdownGridSize.value = 0;

        AssetViewerCamera.m_Offset = 1;
        m_DropdownGridGranule.value = 3;

        m_DropdownShader.value = 4;

        // Every panel starts closed with its button dimmed, the same closed state
        // OnClickShowButton produces.
        for (int i = 0; i < m_MenusGroups.Length; ++i)
        {
            AssetViewerPanelInfos infos = m_MenusGroups[i];
            infos.canvas.blocksRaycasts = false;
            infos.canvas.alpha = 0f;
            infos.image.color = m_DeActiveColor;
        }

        m_Infos.interactable = false;
        m_Infos.alpha = 0f;

        m_AssetViewerManager.m_Background.SetActive(false);

        // The wire colour is written to the material directly as well as selecting a dropdown
        // entry.
        m_DropdownWireColor.value = 5;
        m_WireMaterial.SetColor("_V_WIRE_Color", Color.blue);

        m_AssetViewerManager.m_ViewerCameraBackGround.backgroundColor = m_SteelBlueColor;
        m_DropdownBGColor.value = 6;

        m_AssetViewerManager.m_AssetViewerCamera.m_LineColor = Color.white;

        m_DropdownGridColor.value = 1;
        // Wire alpha starts at 0, the same value OnClickOnlyWireFrame sets when wire-only mode is
        // off.
        m_WireMaterial.SetFloat("_V_WIRE_Alpha", 0f);
    }
    #endregion Runtime
}
