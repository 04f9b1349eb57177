/*
 * Reports identity details of the assembly that contains CommonParser: its assembly version, and a
 * name taken from a Description attribute on CommonParser.
 */
using System;
using System.ComponentModel;
using System.Reflection;


namespace SELVARIA
{
    public static class ParserDescriptor
    {
        /// <summary>
        /// Returns the parser version.
        /// </summary>
        /// <returns></returns>
        public static Version GetVersion ()
        {
            return typeof (CommonParser).Assembly.GetName().Version;
        }

        /// <summary>
        /// Returns the parser name
        /// </summary>
        /// <returns></returns>
        public static string GetName()
        {
            var type = typeof(CommonParser);
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(type, typeof(DescriptionAttribute));

            if (description != null)
                return description.Description;

            // Uses the assembly's simple name when CommonParser has no Description attribute.
            return type.Assembly.GetName().Name;
        }
    }
}
