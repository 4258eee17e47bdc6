/*
 * Builds POST commands that start, quick-complete or consume a training task, plus a GET for
 * /trainings/status. Each POST path puts the sub-activity id first and the character id second.
 * ActivityCommand keeps the task so callers can read it back from the command.
 */
using BC_Json;

public class ActivityCommand : ChallengeCommand
{
	
	private TrainingTask _activity = null;


	protected ActivityCommand (TrainingTask task) : base(HttpVerb.Post)
	{}

	protected  ActivityCommand (TrainingTask task, HttpVerb method, string path=null) : base(method,path)
	{
		_activity = task;	
	}    
	
	public TrainingTask activity 
	{
		get { return _activity; }
		protected set { _activity = value; }
	}
	
}

public class TrainingStart : ActivityCommand
{
	public TrainingStart(TrainingTask task) : base (task, HttpVerb.Post)
	{
		// For example, sub-activity id 7 and character id "c1" give "/trainings/7/c1/start".
		Path = string.Format("/trainings/{0}/{1}/start", task.subActivity.id, task.character.id);
	}
}

public class TrainingQuickComplete : ActivityCommand
{
	public TrainingQuickComplete(TrainingTask task) : base (task, HttpVerb.Post)
	{
		Path = string.Format("/trainings/{0}/{1}/quick", task.subActivity.id, task.character.id);
	}
}

public class TrainingConsume : ActivityCommand
{
	public TrainingConsume(TrainingTask task) : base(task, HttpVerb.Post)
	{
		Path = string.Format("/trainings/{0}/{1}/consume", task.subActivity.id, task.character.id);
	}

	/// <summary>
	/// Builds the same path as the task overload from raw ids, with the sub id first. No task is
	/// stored, so activity stays null.
	/// </summary>
	public TrainingConsume(string characterId, string sub) : base(null, HttpVerb.Post)
	{
		Path = string.Format("/trainings/{0}/{1}/consume", sub, characterId);
	}
}

public class TrainingsActivitiesFetch : ChallengeCommand
{
    public TrainingsActivitiesFetch() : base(HttpVerb.Get, "/trainings/status")
    {
    }
}
