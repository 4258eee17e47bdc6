/*
 * Models timed actions with a start, per-frame update and end hook, where subclasses mark
 * mCompleted during OnUpdate. Start sets the started flag, clears completion and calls OnStart.
 * AbstractCompositeAction holds an ordered list of child actions. ParallelCompositeActions starts
 * every child together, updates the unfinished ones each frame, ends each child once, and finishes
 * when all have finished.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbstractAction
{
    protected	int 	mLayers;
    protected	float	mStartTime;
    protected 	bool	mBlocking;
    protected 	bool	mCompleted;
    protected 	bool	mStarted;

    
    protected AbstractAction()
    {
        mBlocking = false;
        mCompleted = false;
        mStarted = false;
        mLayers = 0;
    }

    public bool isStarted
    {
        get { return mStarted; }
    }

    /// <summary>
    /// Clears mCompleted, so a restarted action is not seen as finished by a composite.
    /// </summary>
    public void Start()
    {
        mStarted = true;
        mCompleted = false;
        this.OnStart();
    }

    public float startTime
    {
        get { return mStartTime; }
        set { mStartTime = value; }
    }

    public virtual void OnStart()
    {}

    public virtual void OnEnd()
    {}

    public virtual void OnUpdate(float dt)
    {}

    public bool isBlocking
    {
        get { return mBlocking; }
    }

    public bool isCompleted
    {
        get { return mCompleted; }
    }

    public int layers
    {
        get { return mLayers; }
    }
}



public class AbstractCompositeAction : AbstractAction
{
    protected	List<AbstractAction>	mActions;

    public AbstractCompositeAction()
        : base()
    {
        mActions = new List<AbstractAction>();
    }

    public void AddAction(AbstractAction action)
    {
        mActions.Add(action);
    }
    
    public void InsertAction(int index, AbstractAction action)
    {
        mActions.Insert(index,action);
    }

    public void RemoveAction(AbstractAction action)
    {
        mActions.Remove(action);
    }
}




public class ParallelCompositeActions: AbstractCompositeAction
{
    public ParallelCompositeActions()
        : base()
    {}



    /// <summary>
    /// Children added after this call are not started, but OnUpdate still updates them.
    /// </summary>
    public override void OnStart()
    {
        foreach(AbstractAction a in mActions)
        {
            a.Start();
        }
    }

    /// <summary>
    /// For example, with three children where the first finished earlier, the second finishes now
    /// and the third does not: the second gets OnEnd, and the parent stays incomplete. An empty
    /// list completes on the first update.
    /// </summary>
    public override void OnUpdate(float dt)
    {
        bool q;
        bool retVal;

		// Once complete, further updates do nothing, so no child gets OnEnd twice.
		if (mCompleted)
			return;
        
        q = true;
        retVal = true;
        foreach(AbstractAction a in mActions)
        {
            if (a.isCompleted == false)
            {
                a.OnUpdate(dt);
                q = a.isCompleted;
                if (q)
                    a.OnEnd();
                retVal =  retVal && q;
            }
            else
            {
				// A completed action has already ended and stays complete
            }
        }
        mCompleted = retVal;
    }
}
