// Plain stand-in of Unity's MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (m_Destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Coroutine.s_All.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopAllCoroutines() => Coroutine.s_All.ForEach(co => { if (co.m_Owner == this) co.Stop(); });
        public static void print(object message) => Debug.Log(message);
        internal void Send(string name, params object[] args) => Messages.Send(this, name, args);

        internal static void SendMessageToAll(string name, params object[] args)
        {
            foreach (Behaviour b in s_All.ToArray())
                if (b is MonoBehaviour && b.isActiveAndEnabled)
                    Messages.Send(b, name, args);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal static int s_Frame; // counts the host's steps, from the start of each step
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        int m_Frame;
        float m_Until;
        bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal void Stop() => m_Done = true;

        // Runs the routine to its next yield; a yielded IEnumerator runs nested in place.
        internal void Advance()
        {
            while (!m_Done)
            {
                IEnumerator e = m_Stack.Peek();
                try
                {
                    if (!e.MoveNext())
                    {
                        m_Stack.Pop();
                        m_Done = m_Stack.Count == 0;
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    m_Done = true;
                    return;
                }
                if (e.Current is IEnumerator nested && !(nested is CustomYieldInstruction))
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = e.Current;
                m_Frame = s_Frame;
                m_Until = m_Wait is WaitForSeconds w ? Time.time + w.m_Seconds : 0f;
                return;
            }
        }

        bool Ready(bool endOfFrame)
        {
            if (m_Wait is WaitForEndOfFrame || endOfFrame || s_Frame <= m_Frame)
                return m_Wait is WaitForEndOfFrame && endOfFrame;
            switch (m_Wait)
            {
                case WaitForSeconds _: return Time.time >= m_Until;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine co: return co.m_Done;
                default: return true;
            }
        }

        // Resumes each routine whose wait is over: in the frame's pass, or in the end-of-frame pass.
        internal static void ResumeAll(bool endOfFrame)
        {
            foreach (Coroutine co in s_All.ToArray())
            {
                co.m_Done |= !co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy;
                if (!co.m_Done && co.Ready(endOfFrame))
                    co.Advance();
            }
            s_All.RemoveAll(c => c.m_Done);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_Until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    // Done when a stand-in piece sets isDone (from any thread); completed is raised at the next frame.
    public class AsyncOperation : YieldInstruction
    {
        internal static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();
        volatile bool m_IsDone;
        Action<AsyncOperation> m_Completed;

        internal AsyncOperation()
        {
            lock (s_Pending)
                s_Pending.Add(this);
        }

        public bool isDone { get => m_IsDone; internal set => m_IsDone = value; }
        public float progress => m_IsDone ? 1f : allowSceneActivation ? 0f : 0.9f;
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add { if (m_IsDone) value(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }

        internal static void RaiseCompleted()
        {
            List<AsyncOperation> done;
            lock (s_Pending)
            {
                done = s_Pending.FindAll(o => o.m_IsDone);
                s_Pending.RemoveAll(o => o.m_IsDone);
            }
            foreach (AsyncOperation op in done)
                try { op.m_Completed?.Invoke(op); }
                catch (Exception e) { Debug.LogException(e); }
        }
    }
}
