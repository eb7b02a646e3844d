/*
 * A flower tied to one grid cell that hides itself whenever that cell becomes occupied. Start
 * records the cell and subscribes ActivateFlower to the manager's placement event. One frame later
 * it hides itself if the cell is already unavailable. ActivateFlower then hides or shows it as
 * cells are added or removed, and OnDestroy unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlowerObject : MonoBehaviour
{
    private Cell m_Position;

    public void Start()
    {
        this.m_Position = Singleton<GridController>.Instance.WorldPosToCell(base.transform.position);
        Singleton<LandscapingManager>.Instance.m_OnTrackOrDecorationPlaced += this.ActivateFlower;
        base.StartCoroutine(this.FrameDelay());
    }

    public IEnumerator FrameDelay()
    {
        // Waits a frame so that cells filled during this frame's setup are counted before the
        // check.
        yield return null;
        if (!Singleton<GridController>.Instance.IsCellAvailable(this.m_Position, true))
        {
            base.gameObject.SetActive(false);
        }
        yield break;
    }

    public void OnDestroy()
    {
        // The manager may already be destroyed, for example on scene teardown.
        if (Singleton<LandscapingManager>.Exists())
        {
            Singleton<LandscapingManager>.Instance.m_OnTrackOrDecorationPlaced -= this.ActivateFlower;
        }
    }

    public void ActivateFlower(List<Cell> i_Cells, bool i_Added)
    {
        foreach (Cell cell in i_Cells)
        {
            if (cell == this.m_Position)
            {
                // Added cells hide the flower and removed cells show it again; only the first
                // match matters.
                base.gameObject.SetActive(!i_Added);
                break;
            }
        }
    }
}
