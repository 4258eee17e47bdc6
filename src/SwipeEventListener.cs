using UnityEngine;

public class SwipeEventListener : MonoBehaviour 
{
	public AudioClip swipeSound;
	public UIDraggablePanel mDrag;

	// Use this for initialization
	void Start () 
	{
		// A panel not assigned in the inspector is looked for among the children.
		if(!mDrag)
		{
			mDrag = GetComponentInChildren<UIDraggablePanel>();
		}
		mDrag.onDragFinished += OnSwipe;
	}

    void OnSwipe() 
    {
        NGUITools.PlaySound(swipeSound);
	}
}
