/*
 * Marker attribute for properties only; it carries no data.
 */
using System;

namespace Melvimex.Synctool.Worker.Settings
{
    [AttributeUsage(AttributeTargets.Property)]
    class TemplateRemoveAttribute : Attribute
    {
    }
}
