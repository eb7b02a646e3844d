using UnityEngine;

// A Decor item in the UI, spawns a 3D object when dragged
public class DecorPanel : LandscapingPanel<DecorationDatas.Data, DecorObject>
{
    protected override void Spawn3DIcon(Vector3 i_Position)
    {
        m_3DObject = m_Data.m_Prefab.Instantiate<DecorObject>(i_Position, Quaternion.identity);
    }
}
