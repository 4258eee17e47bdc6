using UnityEngine;

public class SwipeEventListener : MonoBehaviour 
{
	public AudioClip swipeSound;
	public UIDraggablePanel mDrag;

	// Use this for initialization
	void Start () 
	{
		// The drag-finished handler is only attached when the panel was found automatically, not
		// when assigned in the inspector.
		if(!mDrag)
		{
			mDrag = GetComponentInChildren<UIDraggablePanel>();
            mDrag.onDragFinished += OnSwipe;
		}
	}

    void OnSwipe() 
    {
        NGUITools.PlaySound(swipeSound);
	}
}
