// Stand-in for Unity's yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction, AsyncOperation): the engine stand-in's frame loop resumes on them.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal float waitStart;
		internal int waitFrame;
		internal bool done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool isDoneValue;
		public bool isDone { get { return isDoneValue; } }
		internal AsyncOperation() { }
		internal AsyncOperation(bool done) { isDoneValue = done; }
	}
}
