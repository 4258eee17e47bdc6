using UnityEngine;
using BC_Json;

public class JsonUtils
{
	public delegate T JsonParseDelegate<T>(object data);
}
