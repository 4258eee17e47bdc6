/*
 * Holds dodge clips, boxer references and glove colliders; Dodge, when dodgeLeft is set, raycasts
 * only against its own head collider up to 10 units and compares the hit distance with dCheck.
 */
using UnityEngine;

public class TestDodge : MonoBehaviour {
	public AnimationClip d1;
	public AnimationClip d2;
	public AnimationClip d3;
	public AnimationClip d4;

	public BoxerController opponent;
	public BoxerController me;
	public Collider gloveLeft;
	public Collider gloveRight;
	public bool dodgeLeft;
	public bool dodgeRight;

	public float dCheck = 3f;


	void Start () {
		
	}
	
	public void Dodge() {
		if (dodgeLeft) {
			Ray r = new Ray (me.headCollider.transform.position, gloveLeft.transform.position);
			RaycastHit rh;

			if (me.headCollider.Raycast (r, out rh, 10f)) {
				if (rh.distance < dCheck) {
					
				}
			}
		}
	}
}
