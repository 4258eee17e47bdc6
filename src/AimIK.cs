/*
 * Holds an IKSimple reference and a CCDSolver field; defines no behaviour.
 */
using UnityEngine;

public class AimIK : MonoBehaviour 
{	
	public IKSimple simpleIK;
	CCDSolver ccdSolver;	
}
