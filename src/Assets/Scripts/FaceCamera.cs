/*
 * Copies the camera's rotation onto every listed object, or onto this object when the list is
 * empty, so they face the same way as the camera.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    public Camera m_Camera;
    public GameObject[] m_GameObjects;
    
    public void LookAtCamera()
    {
        if(m_GameObjects.Length > 0)
        {
            foreach(GameObject go in m_GameObjects)
            {
                go.transform.rotation = m_Camera.transform.rotation;
            }
        }
        else
        {
            this.transform.rotation = m_Camera.transform.rotation;
        }
    }

}
