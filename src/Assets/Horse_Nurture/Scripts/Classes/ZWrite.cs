/*
 * Enables depth writes on the shared material, affecting all its users, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ZWrite : MonoBehaviour {
    private void Start() {
        GetComponent<Renderer>().sharedMaterial.SetInt("_ZWrite", 1);
    }
}
