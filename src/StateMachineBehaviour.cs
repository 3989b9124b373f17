/*
 * Generic base keeping a serialized current and previous state and notifying subclasses whenever
 * the state changes.
 */
using System;
using UnityEngine;

public abstract class StateMachineBehaviour<T> : SimpleBehaviour {

	[Header("State Machine")]
	[SerializeField]
	private T m_PreviousState = default(T);

	[SerializeField]
	private T m_State = default(T);

	public T PreviousState { get { return m_PreviousState; } }
	public T State {
		get {
			return m_State;
		}

		protected set {
			// Setting the same value does nothing.
			if (!Equals(m_State, value)) {
				m_PreviousState = m_State;
				m_State = value;
				// Runs after both fields update, with the old state then the new: changing A to B
				// passes (A, B).
				OnStateChanged(m_PreviousState, m_State);
			}
		}
	}

	protected abstract void OnStateChanged(T current, T next);
}
