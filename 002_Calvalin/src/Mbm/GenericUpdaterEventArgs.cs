using System;
using Calvalin.Mbm.Diag;

namespace Calvalin.MBM
{
    /// <summary>
    /// This class is returned in the event GenericUpdaterEvent.
    /// </summary>
    public class GenericUpdaterEventArgs : EventArgs
    {
        private GenericUpdaterEventType myType;
        private object myData;

        /// <summary>
        /// Events that carry no payload go through this overload, so Data is null for them.
        /// </summary>
        internal GenericUpdaterEventArgs(GenericUpdaterEventType type) : this(type, null) { }
        internal GenericUpdaterEventArgs(GenericUpdaterEventType type, object data)
        {
            myType = type;
            // Data is kept as a plain object, and its runtime type depends on Type; a cast that
            // does not match the rules in the Data summary throws InvalidCastException.
            myData = data;
        }

        /// <summary>
        /// Gets the type of event that occurred.
        /// </summary>
        public GenericUpdaterEventType Type
        {
            get { return myType; }
        }

        /// <summary>
        /// If this event contains additional data, the <see cref="Type"/> will be one of
        /// the following, which means that the <see cref="Data"/> property should be cast
        /// according to the following rules.
        /// <list type="table">
        /// <item>
        /// <term>GenericUpdaterEventType.HasMoreData</term>
        /// <description>The data can be cast to string.</description>
        /// </item>
        /// <item>
        /// <term>GenericUpdaterEventType.BandClasses</term>
        /// <description>The data can be cast to KeyValuePair&lt;uint,uint&gt;.</description>
        /// </item>
        /// </list>
        /// </summary>
        public object Data
        {
            // This can be null, for example when the one-argument constructor was used.
            get { return myData; }
        }
    }
}
