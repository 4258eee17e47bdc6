/// <summary>
/// First-in first-out queue in a fixed ring of slots. Enqueue on a full ring drops the oldest item.
/// </summary>
public class CircularQueue<T> {

	T[] items;
	int head;
	int count;

	public CircularQueue(int capacity) {
		items = new T[capacity];
	}

	public void Enqueue(T item) {
		if (count == items.Length) {
			head = (head + 1) % items.Length;
			count--;
		}
		items[(head + count++) % items.Length] = item;
	}

	public T Dequeue() {
		T item = items[head];
		items[head] = default(T);
		head = (head + 1) % items.Length;
		count--;
		return item;
	}

	public bool TryDequeue(out T item) {
		bool any = count > 0;
		item = any ? Dequeue() : default(T);
		return any;
	}

	/// <summary>The oldest item, left in the queue; default when empty.</summary>
	public T Peek() {
		return count > 0 ? items[head] : default(T);
	}

	public bool Empty() {
		return count == 0;
	}
}
