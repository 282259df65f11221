/*
 * Signature of ActionRunner's ActionDone event, which passes the runner itself.
 */
using System;

namespace Tortafen.Action
{
    public delegate void ActionDone(ActionRunner action);
}
