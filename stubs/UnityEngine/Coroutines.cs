// Stand-in for UnityEngine's coroutines (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, AsyncOperation), written for this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal int m_Generation;
		internal IEnumerator m_Routine;
		internal object m_Wait;
		internal int m_WaitFrame;
		internal int m_EndOfFrame;
		internal float m_ResumeTime;
		internal bool m_Done;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone = true;
		public bool isDone { get { return m_IsDone; } }
		/// <summary>
		/// Progress jumps straight from 0 to 1 here, where Unity reports fractions while loading.
		/// </summary>
		public float progress { get { return m_IsDone ? 1f : 0f; } }
	}

	public static partial class EngineHost
	{
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static bool s_InEndOfFrame;

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_Owner = owner, m_Generation = owner.m_CoroutineGeneration, m_Routine = routine };
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		// Runs the routine to its next yield and notes what it waits for.
		static void Step(Coroutine co)
		{
			bool more;
			try
			{
				more = co.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || !Alive(co))
			{
				co.m_Done = true;
				return;
			}
			object wait = co.m_Routine.Current;
			co.m_WaitFrame = s_FrameCount;
			co.m_EndOfFrame = s_InEndOfFrame ? s_FrameCount + 1 : s_FrameCount;
			if (wait is WaitForSeconds w) co.m_ResumeTime = s_Time + w.m_Seconds;
			else if (wait is IEnumerator nested) wait = StartCoroutine(co.m_Owner, nested);
			co.m_Wait = wait;
		}

		static bool Alive(Coroutine co)
		{
			MonoBehaviour mb = co.m_Owner;
			return !mb.m_Destroyed && mb.m_CoroutineGeneration == co.m_Generation && Live(mb.m_GameObject);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object wait = co.m_Wait;
			if (wait is WaitForEndOfFrame) return endOfFrame && s_FrameCount >= co.m_EndOfFrame;
			if (endOfFrame) return false;
			if (wait is Coroutine c) return c.m_Done;
			if (wait is WWW www) return www.isDone;
			if (wait is AsyncOperation op) return op.isDone;
			if (wait is WaitForSeconds) return s_FrameCount > co.m_WaitFrame && s_Time >= co.m_ResumeTime;
			return s_FrameCount > co.m_WaitFrame;
		}

		// Resumes every coroutine whose wait is over (the end-of-frame ones in their own pass); drops stopped ones.
		static void RunCoroutines(bool endOfFrame)
		{
			s_InEndOfFrame = endOfFrame;
			try
			{
				foreach (Coroutine co in s_Coroutines.ToArray())
				{
					if (co.m_Done) continue;
					if (!Alive(co)) { co.m_Done = true; continue; }
					if (Ready(co, endOfFrame)) Step(co);
				}
			}
			finally
			{
				s_InEndOfFrame = false;
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}
	}
}
