// Stand-in for Unity 3's yield instructions: YieldInstruction, Coroutine, WaitForSeconds, WaitForFixedUpdate.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// A running coroutine; MonoBehaviour steps it (see MonoBehaviour.RunRoutines).
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator body;
		internal string name;
		internal bool done, stopped, innerOwned; // stopped: who waits on it never resumes (as Unity)
		internal int frame, step;
		internal long seq; // when it last yielded: coroutines resume in that order
		internal double until;
		internal object wait;
		internal Coroutine inner;
		internal List<Coroutine> waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
