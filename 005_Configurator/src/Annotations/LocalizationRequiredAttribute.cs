using System;

namespace Configurator.Annotations
{
    /// <summary>
    ///     Indicates that marked element should be localized or not
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// With no argument the element is marked as requiring localization.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true)
        {
        }

        public LocalizationRequiredAttribute(bool required)
        {
            Required = required;
        }

        /// <summary>
        ///     Indicates that the marked element should be localized or not.
        /// </summary>
        public bool Required { get; private set; }
    }
}
