/*
 * Holds one animation clip per movement direction plus idle.
 */
using UnityEngine;

public class BoxerMovement : MonoBehaviour
{
    public AnimationClip forward;
    public AnimationClip back;
    public AnimationClip left;
    public AnimationClip right;
    public AnimationClip idle;
}
