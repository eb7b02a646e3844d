/*
 * Every spawn goes through Spawn, either directly or after a delay in a coroutine run on this
 * manager. Spawn creates the prefab at a world position and rotation, then optionally reparents
 * and relayers it and schedules its destruction. The sound plays whether or not the prefab came
 * out.
 */
using System.Collections;
using UnityEngine;
using RenneVan;

// Spawns an FX prefab at a position, after an optional delay, with an optional sound, and destroys it after its lifetime.
public class FxManager : Singleton<FxManager>
{
    public void SpawnFX(ResourcesAsset i_FX, float i_LifeTime, Vector3 i_Position)
    {
        SpawnFX(i_FX, i_LifeTime, i_Position, Quaternion.identity);
    }

    // i_Layer: the layer the FX is put on, 0 keeps the prefab's. i_Parent: the FX follows it.
    public void SpawnFX(ResourcesAsset i_FX, float i_LifeTime, Vector3 i_Position, Quaternion i_Rotation, int i_Layer = 0, float i_Delay = 0f, AudioID_Global i_Sound = AudioID_Global.NONE, Transform i_Parent = null)
    {
        if (i_FX == null)
        {
            return;
        }
        if (i_Delay > 0f)
        {
            // The lifetime counts from the spawn, so the FX lives until i_Delay + i_LifeTime after
            // this call.
            StartCoroutine(SpawnLater(i_FX, i_LifeTime, i_Position, i_Rotation, i_Layer, i_Delay, i_Sound, i_Parent));
        }
        else
        {
            Spawn(i_FX, i_LifeTime, i_Position, i_Rotation, i_Layer, i_Sound, i_Parent);
        }
    }

    private IEnumerator SpawnLater(ResourcesAsset i_FX, float i_LifeTime, Vector3 i_Position, Quaternion i_Rotation, int i_Layer, float i_Delay, AudioID_Global i_Sound, Transform i_Parent)
    {
        yield return new WaitForSeconds(i_Delay);
        Spawn(i_FX, i_LifeTime, i_Position, i_Rotation, i_Layer, i_Sound, i_Parent);
    }

    private void Spawn(ResourcesAsset i_FX, float i_LifeTime, Vector3 i_Position, Quaternion i_Rotation, int i_Layer, AudioID_Global i_Sound, Transform i_Parent)
    {
        GameObject l_FX = i_FX.Instantiate(i_Position, i_Rotation);
        // The sound anchors to the FX when there is one, and otherwise to the parent, which may
        // also be null.
        Transform l_SoundAnchor = i_Parent;
        if (l_FX != null)
        {
            if (i_Parent != null)
            {
                // World pose is kept on reparenting, so the FX starts at the given spot and
                // follows the parent from there.
                l_FX.transform.SetParent(i_Parent, true);
            }
            if (i_Layer != 0)
            {
                HelperFunctions.SetLayerRecursive(l_FX.transform, i_Layer);
            }
            l_SoundAnchor = l_FX.transform;
            Destroy(l_FX, i_LifeTime);
        }
        if (i_Sound != AudioID_Global.NONE)
        {
            AudioManager.Instance.Play(i_Sound, l_SoundAnchor);
        }
    }
}
