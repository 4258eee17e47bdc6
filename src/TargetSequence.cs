/*
 * Enforces that targets are hit in the order they were added and reports onSequenceCompleted(true)
 * once the last one is hit. Any out-of-order hit or miss destroys every target still queued and
 * reports false.
 */
using UnityEngine;

public class TargetSequence<T> where T : class {

	public System.Action<bool> onSequenceCompleted;
	
	private CircularQueue<GameObject> priorityQueue;

	private T configuration;
	
	public TargetSequence() {
		priorityQueue = new CircularQueue<GameObject>(32);
	}

	public void SetSequenceConfiguration(T config) {
		configuration = config;
	}

	public T Configuration {
		get{ return configuration; }
	}

	public void AddTarget(GameObject target) {
		// Targets derives from NewMarker, so each target's press or timeout comes back here
		// through hitDelegate.
		target.GetComponent<Targets>().hitDelegate = OnTargetHit;
		priorityQueue.Enqueue(target);
	}

	private void OnTargetHit(GameObject target, float responseTime, bool hit) {

		if (target != priorityQueue.Peek()) {
			//Priority violation - please punch targets in the correct order.
			InterruptSequence();
			if(onSequenceCompleted != null) {
					onSequenceCompleted(false);
			}
		}
		else {
			if (!hit) {
				//Miss - please hit the target.
				InterruptSequence();
				if(onSequenceCompleted != null) {
					onSequenceCompleted(false);
				}
			}
			else {
				// The hit target leaves the queue but is not destroyed here; its own fade handles
				// that.
				priorityQueue.Dequeue();
				if (priorityQueue.Empty()) {
					//Sequence complete;
					if(onSequenceCompleted != null) {
						onSequenceCompleted(true);
					}
				}
				else {
					//Sequence progressed.
				}
			}
		}
	}

	private void InterruptSequence() {

		GameObject go;
		while (priorityQueue.TryDequeue(out go)) {
			NGUITools.Destroy(go);
		}

	}

}
