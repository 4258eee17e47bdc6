using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Binary min-heap: the item compareFun ranks lowest is at the front; compareFun must be set before
/// Queue or Dequeue.
/// </summary>
public class PriorityQueue<T>
{
	public delegate int CompareFun(T first, T second);

	private List<T> data;
	public CompareFun compareFun;
	
	public PriorityQueue()
	{
		this.data = new List<T>();
	}
	public PriorityQueue(int capacity)
	{
		this.data = new List<T>(capacity);
	}

	public void Queue(T item)
	{
		this.data.Add(item);
		int ci = this.data.Count - 1; // child index; start at end
		while (ci > 0)
		{
			int pi = (ci - 1) / 2; // parent index
			// Equal items stop the climb, so insertion order among ties is not preserved.
			if (compareFun(this.data[ci], this.data[pi]) >= 0) break; // child item is larger than (or equal) parent so we're done
			T tmp = this.data[ci]; this.data[ci] = this.data[pi]; this.data[pi] = tmp;
			ci = pi;
		}
	}
	
	public T Dequeue()
	{
		// assumes pq is not empty; up to calling code
		int li = this.data.Count - 1; // last index (before removal)
		T frontItem = this.data[0];   // fetch the front
		// Moves the last item to the root and sifts it down; with one item this writes it over
		// itself, then removes it.
		this.data[0] = this.data[li];
		this.data.RemoveAt(li);

		--li; // last index (after removal)
		int pi = 0; // parent index. start at front of pq
		while (true)
		{
			int ci = pi * 2 + 1; // left child index of parent
			if (ci > li) break;  // no children so done
			int rc = ci + 1;     // right child
			if (rc <= li && compareFun(this.data[rc], this.data[ci]) < 0) // if there is a rc (ci + 1), and it is smaller than left child, use the rc instead
				ci = rc;
			if (compareFun(this.data[pi], this.data[ci]) <= 0) break; // parent is smaller than (or equal to) smallest child so done
			T tmp = this.data[pi]; this.data[pi] = this.data[ci]; this.data[ci] = tmp; // swap parent and child
			pi = ci;
		}
		return frontItem;
	}
	
	/// <summary>
	/// Throws when empty, like Dequeue.
	/// </summary>
	public T Peek()
	{
		T frontItem = this.data[0];
		return frontItem;
	}
	
	public int Count
	{
        get 
        {
            return this.data.Count;
        }
	}
	
	public void Clear()
	{
		if (this.data != null)
		{
			this.data.Clear();
		}
	}
}
