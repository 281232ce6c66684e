// Stand-in for the engine's coroutine waits.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Unity derives this class from CustomYieldInstruction, which reports keepWaiting; here it is
    /// a plain YieldInstruction that only carries its seconds for Coroutine.Wait to read.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitingFor;
        float resumeAt;
        int startFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Wait(object instruction)
        {
            waitingFor = instruction;
            startFrame = Engine.frameCount;
            WaitForSeconds seconds = instruction as WaitForSeconds;
            if (seconds != null)
                resumeAt = Engine.time + seconds.seconds;
            WaitForSecondsRealtime realSeconds = instruction as WaitForSecondsRealtime;
            if (realSeconds != null)
                resumeAt = Engine.RealTime + realSeconds.seconds;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (waitingFor is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame || Engine.frameCount == startFrame)
                return false;
            if (waitingFor is WaitForSeconds)
                return Engine.time >= resumeAt;
            if (waitingFor is WaitForSecondsRealtime)
                return Engine.RealTime >= resumeAt;
            Coroutine other = waitingFor as Coroutine;
            if (other != null)
                return other.done;
            return true;
        }
    }
}
