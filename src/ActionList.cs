/*
 * Runs queued actions every frame in list order. A blocking action that has not completed reserves
 * its layer bits, and every later action sharing any of those bits is held back. Completed
 * blocking actions are ended and dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionList {
    private LinkedList<AbstractAction> mActions;

    public ActionList()
    {
        mActions = new LinkedList<AbstractAction>();
    }

    public void AddAction(AbstractAction action)
    {
        mActions.AddLast(action);
    }

    public void StartActionDelayed(AbstractAction action, float startTime)
    {
        // The delay is counted down by dt in Update, and Start runs on the first update where it
        // reaches zero or below.
        action.startTime = startTime;
        mActions.AddLast(action);
    }

    public void InsertAfter(AbstractAction other, AbstractAction action)
    {
        // Find returns null when other is not in the list, and AddAfter then throws
        // ArgumentNullException.
        mActions.AddAfter(mActions.Find(other), action);
    }

    public void InsertBefore(AbstractAction other, AbstractAction action)
    {
        mActions.AddBefore(mActions.Find(other), action);
    }

    public void RemoveAction(AbstractAction action)
    {
        mActions.Remove(action);
    }

    /// <summary>
    /// Update method called every frame
    /// </summary>
    /// <param name="dt">delta time since previous update</param>
    public void Update(float dt)
    {
        LinkedListNode<AbstractAction> node = mActions.First;
        // Bit mask of layers held this frame by earlier running blocking actions; it starts at 0,
        // so the first action is never held back. Example: a running blocking action with layers 1
        // sets this to 1, so a later action with layers 3 is skipped (3 & 1 != 0) while one with
        // layers 2 still runs.
        int layer = 0;
        while (node != null)
        {
            // Taken before the current node may be removed, so the walk can go on after removal.
            LinkedListNode<AbstractAction> nextNode = node.Next;
            AbstractAction action = node.Value;
            if ((action.layers & layer) == 0) // check if blocked
            {
                if (action.startTime > 0)
                    action.startTime -= dt;
                // The frame that starts an action does not also update it.
                if (!action.isStarted && action.startTime <= 0)
                    action.Start();
                else if (action.isStarted) action.OnUpdate(dt);

                // Only blocking actions are removed here; a non-blocking one stays until
                // RemoveAction.
                if (action.isBlocking)
                {
                    if (!action.isCompleted)
                        layer |= action.layers;
                    else
                    {
                        layer &= ~(action.layers);
                        action.OnEnd();
                        mActions.Remove(node);
                    }
                }
            }
            node = nextNode;
        }
    }
}
