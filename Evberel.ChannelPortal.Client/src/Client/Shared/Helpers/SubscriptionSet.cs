/*
 * Runs each subscribe action at once and keeps its matching unsubscribe action, so one Dispose or
 * UnsubscribeFromAll call undoes them all in the order they were added. Disposal runs every
 * unsubscribe action even when some throw, then rethrows: one failure as itself, several wrapped
 * in an AggregateException. After disposal, Subscribe throws ObjectDisposedException and further
 * disposal calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evberel.ChannelPortal.Client.Shared.Helpers;
public class SubscriptionSet : IDisposable
{
    private readonly List<Action> _unsubscribeActions = new List<Action>();
    private bool _disposed;

    public void Subscribe(Action subscribe, Action unsubscribe)
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(SubscriptionSet));
        }

        if (subscribe == null)
        {
            throw new ArgumentNullException(nameof(subscribe));
        }

        if (unsubscribe == null)
        {
            throw new ArgumentNullException(nameof(unsubscribe));
        }

        // The unsubscribe action is stored only after subscribe returns without throwing, so a
        // failed subscribe leaves nothing to undo.
        subscribe();
        _unsubscribeActions.Add(unsubscribe);
    }

    public void UnsubscribeFromAll()
    {
        Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            var exceptions = new List<Exception>();

            foreach (var unsubscribeAction in _unsubscribeActions)
            {
                try
                {
                    unsubscribeAction();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            // The list is cleared and the set marked disposed before rethrowing, so a later
            // Dispose call does not run the actions again.
            _unsubscribeActions.Clear();
            _disposed = true;

            if (exceptions.Count > 0)
            {
                if (exceptions.Count == 1)
                {
                    throw exceptions.Single();
                }
                else if (exceptions.Count > 1)
                {
                    throw new AggregateException(exceptions);
                }
            }
        }
    }
}
