/*
 * Holds inspector-set GUI style, HUD, event skin and camera config references, plus margin and
 * button sizes.
 */
using UnityEngine;

public class SimulationLogger : MonoBehaviour 
{
    public GUIStyle guiStyle;
    public HUDController hudController;
    public HUDEventSkin eventSkin;
    public HIDCameraConfig cameraConfig;

    public int marginX = 100; 
    public int marginY = 70;
    public int buttonSize = 30;

}
