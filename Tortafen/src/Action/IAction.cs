/*
 * Work item passed to ActionController.Invoke; DoIt performs it and returns a Boolean.
 */
using System;

namespace Tortafen.Action
{
    public interface IAction
    {
        Boolean DoIt();
    }
}
