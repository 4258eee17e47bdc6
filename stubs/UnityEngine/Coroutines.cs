// Stands in for UnityEngine's yield instructions (YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// Coroutine, AsyncOperation); Headless steps the coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	/// <summary>Waits on the scaled game clock (Time.time).</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine: a stack of IEnumerators (nested yields push) and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string name;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}

	/// <summary>A coroutine waiting on it resumes once isDone is true (set by the subclass, e.g. ResourceRequest).</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public AsyncOperation() { isDone = true; }
	}
}
