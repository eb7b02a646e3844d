using UnityEngine;

// An Obstacle item in the UI, spawns a 3D object when dragged
public class ObstaclePanel : LandscapingPanel<ObstacleDatas.Data, ObstacleObject>
{
    protected override void Spawn3DIcon(Vector3 i_Position)
    {
        m_3DObject = m_Data.m_Prefab.Instantiate<ObstacleObject>(i_Position, Quaternion.identity);
    }
}
