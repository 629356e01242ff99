/*
 * Marker attribute with no data; only its presence on a target can be detected.
 */
using System;

namespace TempoMobile.Core.Attributes
{
    public class PermisoDefaultValueTrueAttribute : Attribute
    {
    }
}
