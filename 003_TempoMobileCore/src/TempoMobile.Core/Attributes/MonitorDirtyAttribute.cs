/*
 * Marks a property with a flag saying whether it should be watched for changes; the parameterless
 * form turns the flag on.
 */
using System;

namespace TempoMobile.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class MonitorDirtyAttribute : Attribute
    {
        private bool _monitor;

        public bool Monitor
        {
            get { return _monitor; }
        }

        /// <summary>
        /// Chains to the bool constructor, so a bare [MonitorDirty] means Monitor is true.
        /// </summary>
        public MonitorDirtyAttribute() : this(true) { }

        public MonitorDirtyAttribute(bool monitor)
        {
            _monitor = monitor;
        }
    }
}
