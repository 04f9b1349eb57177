/*
 * Declares the two product editions the license code tells apart, General and Plus.
 */
using System.Windows;
using DalviVia.Configuration;

namespace DalviVia.LicenseManager.License
{
    internal enum ProductEdition
    {
        General,
        Plus
    };
}
