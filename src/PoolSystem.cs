/*
 * Reuses instances of source prefabs so callers can take and return objects instead of
 * instantiating and destroying them. Pools are keyed by the source's instance ID: one list records
 * every instance made for a source and one queue holds the instances currently free. Start
 * preloads the sources set in the inspector, GetObject dequeues and grows the pool by one when it
 * is empty and autoInstance allows, ReleaseObject deactivates and requeues, and UnloadObjects
 * destroys every instance of a source. Callers must pass the same source object to GetObject and
 * ReleaseObject so the IDs match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//------------------------------------------------------------------------------------------------------------
public class PoolSystem : MonoBehaviour {

	public GameObject[] objectsToPreload = new GameObject[0];
	/// <summary>
	/// Parallel to objectsToPreload: entry i is the pool size for entry i, so this array must be at
	/// least as long.
	/// </summary>
	public int[] objectsPreloadQuantity = new int[0];
	public bool hideObjectsInHierarchy = true;
	
	private Dictionary< int, List<GameObject> > instantiatedObjects = new Dictionary<int, List<GameObject>>();
	private Dictionary< int, Queue<GameObject> > poolCursors = new Dictionary<int, Queue<GameObject>>();
	
	//------------------------------------------------------------------------------------------------------------
	//--  INIT ---------------------------------------------------------------------------------------------------
	//------------------------------------------------------------------------------------------------------------	
	void Start () {
		for( int i=0; i<objectsToPreload.Length; i++ )
			PreloadObject( objectsToPreload[i], objectsPreloadQuantity[i] );
	}
	
	//------------------------------------------------------------------------------------------------------------
	//--  PUBLIC METHODS ------------------------------------------------------------------------------------------
	//------------------------------------------------------------------------------------------------------------	
	public void PreloadObject(GameObject sourceObj, int poolSize=1)
	{
		addObjectToPool( sourceObj, poolSize );
	}
	
	public void UnloadObjects(GameObject sourceObj)
	{
		removeObjectsFromPool( sourceObj );
	}
	
	public GameObject GetObject( GameObject sourceObj, bool activateObject = true, bool autoInstance = true)
	{
		int sourceObjId = sourceObj.GetInstanceID();
		// A missing pool and an empty queue are handled alike: with autoInstance one new instance
		// is created, otherwise the call returns null.
		if( !poolCursors.ContainsKey( sourceObjId ) || poolCursors[ sourceObjId ].Count == 0 )
		{
			if(!autoInstance)
			{
				Debug.LogError( "Object hasn't been preloaded: "+sourceObj.name+" (ID:"+sourceObjId+")" );
				return null;
			}
			
			addObjectToPool( sourceObj, 1 );
		}
		
		GameObject nextObjInCursor = poolCursors[ sourceObjId ].Dequeue();

		if(activateObject)
			nextObjInCursor.SetActive( true );
		
		return nextObjInCursor;
	}
	
	public void ReleaseObject( GameObject sourceObj, GameObject poolObject)
	{
		int sourceObjId = sourceObj.GetInstanceID();
		
		// After UnloadObjects has removed a source, releasing its objects only logs an error and
		// leaves them unchanged.
		if( !poolCursors.ContainsKey(sourceObjId) )
		{
			Debug.LogError( "Object hasn't been preloaded: "+sourceObj.name+" (ID:"+sourceObjId+")" );
			return;
		}

		poolObject.SetActive( false );
		poolCursors[sourceObjId].Enqueue( poolObject );
	}
	
	//------------------------------------------------------------------------------------------------------------
	//--  PRIVATE METHODS -----------------------------------------------------------------------------------------
	//------------------------------------------------------------------------------------------------------------
	private GameObject InstanceObject( GameObject sourceObject )
	{
		GameObject instancedObj = (GameObject)GameObject.Instantiate( sourceObject );
		instancedObj.SetActive( false );
		
		if(hideObjectsInHierarchy)
			instancedObj.hideFlags = HideFlags.HideInHierarchy;

		// The list for this source must already exist; addObjectToPool creates it before calling
		// here.
		instantiatedObjects[ sourceObject.GetInstanceID() ].Add( instancedObj );
		return instancedObj;
	}
	
	private void addObjectToPool( GameObject sourceObject, int number )
	{
		int sourceObjId = sourceObject.GetInstanceID();
		
		if( !instantiatedObjects.ContainsKey(sourceObjId) )
		{
			instantiatedObjects.Add( sourceObjId, new List<GameObject>() );
			// The capacity applies only when the pool is first created; later preloads grow the
			// queue as needed.
			poolCursors.Add( sourceObjId, new Queue<GameObject>( number ) );
		}
			
		for( int i=0; i<number; i++ )
		{
			GameObject instance = InstanceObject(sourceObject);
			poolCursors[sourceObjId].Enqueue( instance );
		}
	}
	
	private void removeObjectsFromPool( GameObject sourceObject )
	{
		int sourceObjId = sourceObject.GetInstanceID();
		
		if( !instantiatedObjects.ContainsKey(sourceObjId) )
		{
			Debug.LogWarning( "There aren't any preloaded object for: "+sourceObject.name+" (ID:"+sourceObjId+")" );
			return;
		}
		
		poolCursors.Remove( sourceObjId );
		// Walks backward so RemoveAt does not shift entries still to be visited. This destroys
		// every instance made for the source, including ones handed out and not yet released.
		for( int i=instantiatedObjects[ sourceObjId ].Count-1; i>=0; i-- )
		{
			GameObject inst = instantiatedObjects[ sourceObjId ][i];
			instantiatedObjects[ sourceObjId ].RemoveAt(i);
			GameObject.Destroy( inst );
		}
		
		instantiatedObjects.Remove( sourceObjId );
	}
	
}

//------------------------------------------------------------------------------------------------------------
