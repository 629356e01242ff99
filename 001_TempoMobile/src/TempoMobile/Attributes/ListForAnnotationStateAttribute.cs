/*
 * Marks a property with an eAnnotationStateFilter value that can be read back through State.
 */
using System;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ListForAnnotationStateAttribute : Attribute
    {
        private eAnnotationStateFilter _state;

        public eAnnotationStateFilter State => _state;

        /// <summary>
        /// Leaves State at the enum's default value.
        /// </summary>
        public ListForAnnotationStateAttribute() { }

        public ListForAnnotationStateAttribute(eAnnotationStateFilter state)
        {
            _state = state;
        }
    }
}
