/*
 * Marks a class as an ID format rule for a jurisdiction and country; a null country becomes USA.
 */
using System;

namespace SELVARIA.IDFormatValidity
{
    internal class IdFormatRuleAttribute : Attribute
    {
        public IdFormatRuleAttribute(string jc, string countryCode = "USA")
        {
            JC = jc;
            CountryCode = countryCode ?? "USA";
        }

        public string JC { get; }

        public string CountryCode { get; }
    }
}
