/*
 * At Start, lets the camera send events on every layer except those chosen in layers.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DisableCameraEvents : MonoBehaviour
{
    public LayerMask layers;

    void Start()
    {
        GetComponent<Camera>().eventMask = ~layers.value;
    }
}
