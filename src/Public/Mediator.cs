using System;
using System.Collections.Generic;

namespace Prinotix.Public
{
    /// <summary>
    /// Passes messages by name: Notify calls every action subscribed under that name.
    /// </summary>
    static class Mediator
    {
        private static readonly Dictionary<string, List<Action<object>>> subscribers = new Dictionary<string, List<Action<object>>>();

        public static void Subscribe(string token, Action<object> callback)
        {
            if (!subscribers.TryGetValue(token, out var callbacks))
                subscribers[token] = callbacks = new List<Action<object>>();
            callbacks.Add(callback);
        }

        public static void Notify(string token, object args)
        {
            if (subscribers.TryGetValue(token, out var callbacks))
                foreach (var callback in callbacks.ToArray())
                    callback(args);
        }
    }
}
