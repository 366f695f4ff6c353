using System;

namespace Calvalin.Mbm.Device
{
    /// <summary>
    /// A static class containing extension methods.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Fires an Event
        /// </summary>
        /// <typeparam name="T">Event type</typeparam>
        /// <param name="e">EventArgs object containing event args information.</param>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="handler">Event to be called.</param>
        public static void FireEvent<T>(this EventArgs e, object sender, ref EventHandler<T> handler)
            where T : EventArgs
        {
            // Arguments that are not of type T are ignored, so a wrong type parameter fires
            // nothing.
            T tmp = e as T;
            if (tmp == null)
                return;

            // The handler is passed by ref so the method reads the event's current delegate. If no
            // one has subscribed, nothing is raised.
            if (handler != null) handler(sender, tmp);
        }
    }
}
