/*
 * Declares an empty PropertyAttribute that fields can carry as a marker for an inspector drawer.
 */
using UnityEngine;

public class AssetbundleSelectorAttribute : PropertyAttribute
{

}
