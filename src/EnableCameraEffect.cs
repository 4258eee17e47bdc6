/*
 * Keeps the shared black effect pushed for as long as this object stays enabled.
 */
using UnityEngine;

public class EnableCameraEffect : MonoBehaviour
{
    void OnEnable()
    {
        UIManager.Instance.BlackEffect.Push();
    }

    void OnDisable()
    {
        UIManager.Instance.BlackEffect.Pop();
    }
}
