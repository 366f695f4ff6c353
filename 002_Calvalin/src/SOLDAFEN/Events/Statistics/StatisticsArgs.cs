/*
 * Base for statistics records that renders the concrete type name and all its properties as one
 * log line.
 */
using Calvalin.SOLDAFEN.Common.Helpers;

namespace Calvalin.SOLDAFEN.Events.Statistics
{
    internal abstract class StatisticsArgs
    {
        #region implementation methods

        public virtual string ToLogString()
        {
            return this.GetType().Name + " - " + StringHelper.PropertiesToString(this);
        }

        #endregion
    }
}
