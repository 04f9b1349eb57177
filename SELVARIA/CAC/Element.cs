using System;

namespace SELVARIA.CAC
{
    /// <summary>
    /// Element.
    /// </summary>
    internal class Element
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Optional conversion applied to the raw fixed-width value before it is stored.
        /// </summary>
        public Func<string, string> Converter { get; set; }
    }
}
