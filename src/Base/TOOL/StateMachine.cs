using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base.TOOL
{
    /// <summary>
    /// States keyed by enum value. SetCurrentState enters the first state; ChangeState exits the
    /// current state and enters the next (also when it is the same one); Update runs the current
    /// state's Execute.
    /// </summary>
    public class StateMachine<T>
    {
        private readonly T mOwner;
        private readonly Dictionary<Enum, State<T>> mStates = new Dictionary<Enum, State<T>>();
        private State<T> mCurrentState;

        public StateMachine(T owner)
        {
            mOwner = owner;
        }

        public void Add(Enum id, State<T> state)
        {
            mStates[id] = state;
        }

        public void SetCurrentState(Enum id)
        {
            State<T> state;
            if (!mStates.TryGetValue(id, out state))
            {
                Debug.LogError("StateMachine<" + typeof(T).Name + ">: no state " + id);
                return;
            }
            mCurrentState = state;
            mCurrentState.Enter(mOwner);
        }

        public void ChangeState(Enum id)
        {
            State<T> state;
            if (!mStates.TryGetValue(id, out state))
            {
                Debug.LogError("StateMachine<" + typeof(T).Name + ">: no state " + id);
                return;
            }
            if (mCurrentState != null)
            {
                mCurrentState.Exit(mOwner);
            }
            mCurrentState = state;
            mCurrentState.Enter(mOwner);
        }

        public void Update()
        {
            if (mCurrentState != null)
            {
                mCurrentState.Execute(mOwner);
            }
        }
    }
}
