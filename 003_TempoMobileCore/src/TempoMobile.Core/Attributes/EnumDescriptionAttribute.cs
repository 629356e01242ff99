/*
 * Attaches a description string to an enum field and reads it back. GetDescription asks the
 * GetAttribute extension for this attribute on the value and returns its Description.
 */
using System;
using TempoMobile.WebClient.PCL.Extensions;

namespace TempoMobile.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EnumDescriptionAttribute : Attribute
    {
        private readonly string description;

        public string Description
        {
            get { return description; }
        }

        public EnumDescriptionAttribute(string description)
        {
            this.description = description;
        }

        public static string GetDescription(Enum value)
        {
            var attribute = value.GetAttribute<EnumDescriptionAttribute>();

            // Returns null rather than throwing when the field has no EnumDescription, so callers
            // must handle null.
            return attribute == null ? null : attribute.Description;
        }
    }
}
