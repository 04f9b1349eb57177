/*
 * Property attribute, allowed several times on one property, that stores the version numbers
 * passed to its constructor.
 */
using System;


namespace SELVARIA
{
    /// <summary>
    /// Common Access Cards parsers metadata attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    internal sealed class CACAttribute : Attribute
    {
        public CACAttribute (params int[] versions)
        {
            this.Versions = versions;
        }

        public int[] Versions { get; private set; }
    }
}
