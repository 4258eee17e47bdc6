/*
 * Registers hit-reaction clips on a supplied Animation as blended, play-once states on their own
 * layers, and records the reaction last chosen by hit type. Initialize must run first, since it
 * builds the name lookup that PlayHitReaction reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxerHitReaction : MonoBehaviour {
	[System.Serializable]
	public class HitReaction {
		public AnimationClip clip;
		public string animName;
		public int layer;
		public float startTime = 0.15f;
		public float fadeTime= 0.015f;
		public float endTime = 0.85f;
	}
	
	public HitReaction[] reactions;
	Animation rootAnim;
	
	Dictionary<string, HitReaction> reactionsMap;
	
	HitReaction currentReaction;
	
	public HitReaction reaction {
		get {
			return currentReaction;
		}
	}
	
	public void Initialize ( Animation targetAnim ) {
		rootAnim = targetAnim;
		
		reactionsMap = new Dictionary<string, HitReaction>(reactions.Length);
		
		foreach( HitReaction reaction in reactions )
		{
			// Dictionary.Add throws on a duplicate key, so every animName must be unique.
			reactionsMap.Add( reaction.animName, reaction );
			
			rootAnim.AddClip( reaction.clip, reaction.animName );
			
			AnimationState animState = rootAnim[reaction.animName];
			animState.layer = reaction.layer;
			animState.blendMode = AnimationBlendMode.Blend;
			animState.wrapMode = WrapMode.Once;
		}
	}
	
	public void PlayHitReaction ( string hitType ) {
		// A null or empty hit type leaves the current reaction unchanged.
		if( hitType == null || hitType.Length == 0 )
			return;

		// Keys carry a prefix, so hit type "jab" looks up "hit_jab"; a missing key throws
		// KeyNotFoundException.
		currentReaction = reactionsMap[ "hit_"+hitType ];
	}
}
