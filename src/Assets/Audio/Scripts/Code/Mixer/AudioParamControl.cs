/*
 * Defines a Unity component class with no fields or methods.
 */
using UnityEngine;

/// <summary>
/// Deriving from MonoBehaviour lets Unity attach it to GameObjects.
/// </summary>
public class AudioParamControl : MonoBehaviour
{
}
