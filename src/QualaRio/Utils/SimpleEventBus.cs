/*
 * Forwards subscribe, unsubscribe and publish to FentaLia.Common.SimpleEventBus, so code in both
 * namespaces shares one set of subscribers.
 */
namespace QualaRio.Utils
{
    /// <summary>
    /// 即 FentaLia.Common.SimpleEventBus（同一个总线）
    /// </summary>
    static class SimpleEventBus
    {
        public static void Subscribe<T>(Action<T> action) => FentaLia.Common.SimpleEventBus.Subscribe(action);

        public static void Unsubscribe<T>(Action<T> action) => FentaLia.Common.SimpleEventBus.Unsubscribe(action);

        public static void Publish<T>(T message) => FentaLia.Common.SimpleEventBus.Publish(message);
    }
}
