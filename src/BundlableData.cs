/*
 * An empty ScriptableObject subclass that declares no fields or methods.
 */
using UnityEngine;

public class BundlableData : ScriptableObject
{

}
