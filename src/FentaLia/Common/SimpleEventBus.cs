/*
 * Keeps a list of Action<T> handlers for each message type. Publish runs every handler registered
 * for exactly typeof(T), in subscription order, on the caller's thread. A handler subscribed for a
 * base type does not receive derived messages.
 */
namespace FentaLia.Common
{
    /// <summary>
    /// 简单的进程内事件总线：按消息类型订阅/发布
    /// </summary>
    public static class SimpleEventBus
    {
        private static readonly Dictionary<Type, List<Delegate>> handlers = new();
        private static readonly object locker = new();

        public static void Subscribe<T>(Action<T> action)
        {
            lock (locker)
            {
                if (!handlers.TryGetValue(typeof(T), out var list))
                {
                    list = new List<Delegate>();
                    handlers[typeof(T)] = list;
                }
                list.Add(action);
            }
        }

        public static void Unsubscribe<T>(Action<T> action)
        {
            lock (locker)
            {
                if (handlers.TryGetValue(typeof(T), out var list))
                {
                    list.Remove(action);
                }
            }
        }

        public static void Publish<T>(T message)
        {
            List<Delegate> list;
            lock (locker)
            {
                if (!handlers.TryGetValue(typeof(T), out var found)) return;
                // Copies the list under the lock and calls handlers outside it, so a handler can
                // subscribe or unsubscribe during dispatch without changing this loop.
                list = new List<Delegate>(found);
            }
            foreach (var action in list)
            {
                ((Action<T>)action)(message);
            }
        }
    }
}
