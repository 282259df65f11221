/*
 * Holds each scheduled ActionRunner in a list until it raises ActionDone. Invoke wraps an action,
 * delay and thread flag in a runner, subscribes, then stores it; the handler removes it.
 */
using System;
using System.Collections.Generic;

namespace Tortafen.Action
{
    public class ActionController
    {
        private List<ActionRunner> _actions;

        public ActionController()
        {
            _actions = new List<ActionRunner>();
        }

        /// <summary>
        /// Each call adds a new runner, so invoking one action twice gives two entries.
        /// </summary>
        internal void Invoke(IAction action, long after, bool ownThread)
        {
            ActionRunner runner = new ActionRunner(action, after, ownThread);
            runner.ActionDone += new ActionDone(ar_ActionDone);
            _actions.Add(runner);
        }

        void ar_ActionDone(ActionRunner action)
        {
            _actions.Remove(action);
        }
    }
}
