/*
 * Serializable holder of two debug flags and two integer codes.
 */
using System;
using UnityEngine;

[Serializable]
public class DebugOptions 
{
    public bool ForceErrorResponse;

    public bool ForceMockRequest;

    public int errorCode;

    public int statusCode;
}
