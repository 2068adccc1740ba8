/*
 * Runs queued actions, one per MoveNext, until isDone is set, then fires the done callback and
 * clears it so it runs once per assignment.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Zenrefen
{
    class UnityCoroutine : IEnumerator
    {
        /// <summary>
        /// Before the first MoveNext this setter fires done itself; after that, MoveNext fires it
        /// on its next step.
        /// </summary>
        public bool isDone {
            get { return _isDone; }
            protected set {
                _isDone = value;
                if (_isDone && !isCoroutine && done != null) {
                    done (this);
                    done = null;
                }
            }
        }
        bool _isDone;

        public Action<UnityCoroutine> done {
            get { return _done; }
            // Assigning a callback after completion runs it at once and clears it.
            set{
                _done = value;
                if (isDone && _done != null) {
                    _done (this);
                    _done = null;
                }
            }
        }
        Action<UnityCoroutine> _done;
        bool isCoroutine;

        protected UnityCoroutine():this(null)
        {
        }
        public UnityCoroutine(Action<UnityCoroutine> doneCallback)
        {
            done = doneCallback;
        }
        protected Queue<Action> routines = new Queue<Action>();


        /// <summary>
        /// Runs the same steps a coroutine would, synchronously, until MoveNext reports done.
        /// </summary>
        public void DoSync()
        {
            while (MoveNext()) ;
        }

        public bool MoveNext()
        {
            isCoroutine = true;
            // Once done, any remaining actions are never run.
            if (!isDone && routines.Count > 0)
            {
                var moveNext = routines.Dequeue();
                moveNext();
            }

            if (isDone && done != null)
            {
                done (this);
                done = null;
            }

            return !isDone;
        }
        /// <summary>
        /// Empties the queue but leaves isDone unchanged.
        /// </summary>
        public void Reset()
        {
            routines.Clear();
        }
        /// <summary>
        /// Reports how many actions are still queued, not a yielded value.
        /// </summary>
        public object Current {
            get { return routines.Count; }
        }
    }
}
