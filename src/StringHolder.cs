/*
 * Unity ScriptableObject asset that holds one serialized list of asset name strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class StringHolder : ScriptableObject
{
    public List<string> assetsNames;
}
