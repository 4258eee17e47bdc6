// Node that stores its own links inside a circular list
public class IntrusiveListNode<T> {
    /// <summary>
    /// Typed as T so the queue links elements directly. Inside a queue, next and prev are never
    /// null, and a dequeued node keeps its stale links.
    /// </summary>
    public T next;
    public T prev;
    public int index;

    public IntrusiveListNode() {
    }
}


// FIFO queue built on a circular doubly linked list of intrusive nodes
class IntrusiveQueue<T> where T : IntrusiveListNode<T> {
    /// <summary>
    /// The oldest element. head.prev is the newest, which is how Enqueue finds the tail without a
    /// separate field.
    /// </summary>
    T   head;
    int count;

    public IntrusiveQueue() {
    }

    public void Enqueue(T elem) {
        if (head == null) {
            head = elem;
            head.prev = head;
            head.next = head;
        }
        else {
            T tail = head.prev;
            elem.prev = tail;
            // tail.next is head, so the new element closes the ring. Enqueuing B after a lone A
            // leaves A.next = A.prev = B and B.next = B.prev = A.
            elem.next = tail.next;
            tail.next.prev = elem;
            tail.next = elem;
        }
        count++;
    }

    public T Dequeue() {
        T first = head;
        if (first != null) {
            // A node pointing at itself is the only element, so removing it empties the queue.
            // Dequeue on an empty queue returns null.
            if (first.next == first) {
                head = null;
            }
            else {
                head = first.next;
                first.prev.next = first.next;
                first.next.prev = first.prev;
            }
            count--;
        }
        return first;
    }

    public bool Empty {
        get {
            return head == null;
        }
    }

    public int Count {
        get {
            return count;
        }
    }
}
