/*
 * Keeps one combined delegate per event id, which a broadcast invokes synchronously in the order
 * the handlers were added.
 */
using System;
using System.Collections.Generic;

namespace GameCore
{
    /// <summary>
    /// Named events without arguments: handlers added and removed by event id, all called on a broadcast.
    /// </summary>
    public class EventRouter : CSingleton<EventRouter>
    {
        private readonly Dictionary<string, Action> handlers = new Dictionary<string, Action>();

        public void AddEventHandler(string eventId, Action handler)
        {
            Action cur;
            handlers.TryGetValue(eventId, out cur);
            // A missing id leaves cur null, and null plus handler is just that handler; adding the
            // same handler twice makes it run twice.
            handlers[eventId] = cur + handler;
        }

        public void RemoveEventHandler(string eventId, Action handler)
        {
            Action cur;
            if (handlers.TryGetValue(eventId, out cur))
            {
                handlers[eventId] = cur - handler;
            }
        }

        public void BroadCastEvent(string eventId)
        {
            Action cur;
            // Removing the last handler leaves the id mapped to null, which is why the delegate is
            // checked as well as the lookup.
            if (handlers.TryGetValue(eventId, out cur) && cur != null)
            {
                cur();
            }
        }
    }
}
