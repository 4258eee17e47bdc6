/*
 * Tracks the one active TVCamera among the child, knockout and strategy cameras. Each switch
 * disables the previous camera, then activates the new one and resets its position.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour {

	List<GameObject> tvSet ;
	TVCamera current ;
	public KnockoutCamera koCamera;
	public StrategyCamera strategyCamera;
	
	void Start () 
	{
		current = null;
	}
	
	
	public string activeCamera
	{
		get { return (current != null ) ? current.name : "None" ; }
	}
	
	public TVCamera GetCurrentCamera()
	{
		if ( current != null )
			return current ;
		else
			return null;
	}
	
	public Camera GetCamera()
	{
		return transform.GetComponentInChildren<Camera>();		
	}
	
	/// <summary>
	/// When cam is already current, it is not disabled but is still reactivated and reset.
	/// </summary>
	void ActivateTVCamera(TVCamera cam)
	{
		if ( current != cam && current != null )  
			current.DisableCamera();
		
		current = cam;
		current.ActivateCamera();
		current.ResetPosition();
	}
	
	public void ActivateStrategyCamera()
	{
		ActivateTVCamera(strategyCamera);					
	}
	
	/// <summary>
	/// A request for the current camera's name does nothing. Otherwise the old camera is disabled
	/// first, so a name matching no child leaves it disabled but still recorded as current.
	/// </summary>
	public void ActivateCamera(string name)
	{
		if ( current != null ) 
		{
			
			if ( current.name == name )
			   return ;
			
			current.DisableCamera();
		}
		
		
		for(int i=0; i<transform.childCount; ++i)
		{
			if ( transform.GetChild(i).name == name )
			{
				current = transform.GetChild(i).GetComponent<TVCamera>();			
				current.ActivateCamera();
				current.ResetPosition();
				break;
			}
		}
	}
	
	/// <summary>
	/// The knockout camera gets its look target and boxer before ActivateCamera and ResetPosition
	/// are called.
	/// </summary>
	public void ActivateKnockoutCamera(BoxerGameController target)
	{
		if ( current != null ) 
		{
			current.DisableCamera();
		}
		
		current = koCamera;
		koCamera.lookTarget = target.bodyNode;
		koCamera.boxer = target.transform;
		koCamera.ActivateCamera();			
		koCamera.ResetPosition();
	}
	
} // end class
