/*
 * Pairs an EventType tag with another EventArgs object. Both are fixed at construction and
 * read-only. It is internal, so only this assembly can create or read it.
 */
using System;

namespace Calvalin.MBM
{
    internal class CoreEventArgs : EventArgs
    {
        private EventType m_eventType;
        private EventArgs m_eventArgs;

        internal CoreEventArgs(EventType p_eventType, EventArgs p_eventArgs )
        {
            this.m_eventArgs = p_eventArgs;
            this.m_eventType = p_eventType;
        }

        public EventType EventType
        {
            get { return m_eventType;  }
        }

        /// <summary>
        /// This is typed as the base EventArgs, so a reader must cast it to a concrete type to get
        /// at its data.
        /// </summary>
        public EventArgs EventArgs
        {
            get { return m_eventArgs;  }
        }

    }
}
