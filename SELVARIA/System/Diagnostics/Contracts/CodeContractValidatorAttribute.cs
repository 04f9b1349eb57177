#region Using Directives

using System;
using System.Diagnostics;

#endregion

#region Contrib Code

namespace System.Diagnostics.Contracts
{
    /// <summary>
    /// Conditional on CONTRACTS_FULL, so uses of this attribute are left out of the build unless
    /// that symbol is defined; the type exists so code marked with it still compiles when the
    /// symbol is missing.
    /// </summary>
    [AttributeUsage( AttributeTargets.Method, AllowMultiple = false )]
    [Conditional( "CONTRACTS_FULL" )]
    internal sealed class ContractArgumentValidatorAttribute : Attribute
    {
        public ContractArgumentValidatorAttribute()
        {
        }
    }

    [AttributeUsage( AttributeTargets.Method, AllowMultiple = false )]
    [Conditional( "CONTRACTS_FULL" )]
    internal sealed class ContractAbbreviatorAttribute : Attribute
    {
        public ContractAbbreviatorAttribute()
        {
        }
    }

    /// <summary>
    /// AllowMultiple lets several options sit on one target; Inherited is false, so an option on a
    /// base type does not apply to derived types.
    /// </summary>
    [AttributeUsage( AttributeTargets.All, AllowMultiple = true, Inherited = false )]
    [Conditional( "CONTRACTS_FULL" )]
    internal sealed class ContractOptionAttribute : Attribute
    {
        /// <summary>
        /// The constructors keep no arguments; the attribute only carries its arguments in metadata
        /// for tools that read it.
        /// </summary>
        public ContractOptionAttribute( string category, string setting, bool toggle )
        {
        }

        public ContractOptionAttribute( string category, string setting, string value )
        {
        }
    }
}
#endregion
