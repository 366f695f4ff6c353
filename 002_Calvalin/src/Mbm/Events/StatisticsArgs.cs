using System;

namespace Calvalin.Mbm.Events
{
    /// <summary>
    /// Base class for statistics data.
    /// </summary>
    internal abstract class StatisticsArgs
    {
        protected StatisticsArgs()
        {
        }

        /// <summary>
        /// Returns the type name and the values of all properties for logging.
        /// </summary>
        public virtual string ToLogString()
        {
            // This uses the runtime type name, so subclasses log their own name without overriding
            // this method.
            return GetType().Name + " - " + MbmFramework.Text.String.PropertiesToString(this);
        }
    }
}
