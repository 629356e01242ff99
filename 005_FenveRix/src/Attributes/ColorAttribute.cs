/*
 * An attribute applied only to fields that attaches a color string, which can be read back through
 * the read-only Color property.
 */
using System;

namespace FenveRix.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ColorAttribute : Attribute
    {
        public string Color { get; private set; }

        public ColorAttribute(string color)
        {
            Color = color;
        }
    }
}
