/*
 * Holds two GameObject references, switch1 and switch2, set in the inspector.
 */
using UnityEngine;

public class HUDStrategySwitch : MonoBehaviour 
{
    public GameObject switch1, switch2;
}
