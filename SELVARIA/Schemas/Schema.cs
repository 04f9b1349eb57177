/*
 * Base for jurisdiction schemas. Each virtual extractor takes an IdentityCardPresenter and a ref
 * string and returns false by default, so a subclass overrides only what its jurisdiction needs.
 * Convert and Trim are shared helpers for license number overrides, FullName holds split name
 * parts, and SchemaAttribute tags each subclass with its jurisdiction code.
 */
using System;
using System.Text.RegularExpressions;

namespace SELVARIA.Schemas
{
    internal abstract class Schema
    {
        #region Mandatory information

        public virtual bool LicenseNumber(IdentityCardPresenter proxy, ref string result)
        {
            return false;
        }
        #endregion

        #region Personal name

        public virtual bool FullName(IdentityCardPresenter proxy, ref string result)
        {
            return false;
        }

        public virtual bool FirstName(IdentityCardPresenter proxy, ref string fn)
        {
            return false;
        }

        public virtual bool LastName(IdentityCardPresenter proxy, ref string result)
        {
            return false;
        }

        public virtual bool MiddleName(IdentityCardPresenter proxy, ref string result)
        {
            return false;
        }

        public virtual bool NameSuffix(IdentityCardPresenter proxy, ref string result)
        {
            return false;
        }

        public virtual bool NamePrefix(IdentityCardPresenter proxy, ref string result)
        {
            return false;
        }
        #endregion

        #region Address
        /// <summary>
        /// The shown overrides read the incoming ref value and rewrite it, rather than filling it
        /// from the presenter.
        /// </summary>
        public virtual bool PostalCode(IdentityCardPresenter proxy, ref string result)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Turns a whole numeric string from 1 to 26 into its letter, since num + 64 is the ASCII
        /// code. "01" gives "A" and "12" gives "L", while "00", "27", letters and single characters
        /// come back unchanged.
        /// </summary>
        protected string Convert(string text)
        {
            if (text.Length < 2)
                return text;

            // from 1 to 26 inclusive 
            int num;
            if (int.TryParse(text, out num))
            {
                if (num >= 1 && num <= 26)
                {
                    text = System.Convert.ToChar(num + 64).ToString();
                    return text;
                }
            }
            return text;
        }

        /// <summary>
        /// Removes every whitespace character, inside the number as well as at the ends: "A12 345 "
        /// becomes "A12345".
        /// </summary>
        protected string Trim(string number)
        {
            return Regex.Replace(number, @"\s", "");
        }

        public virtual bool Address(IdentityCardPresenter proxy, ref string result)
        {
            return false;
        }

        public virtual FullName ParseFullName(string fullName)
        {
            return null;
        }
    }

    /// <summary>
    /// Holds split name parts; NameConverter.Default sets only the first, middle and last names.
    /// </summary>
    class FullName
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string Suffix { get; set; }
        public string Prefix { get; set; }

        public override string ToString()
        {
            return base.ToString();
        }
    }

    /// <summary>
    /// Represents a schema.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    sealed class SchemaAttribute : Attribute
    {
        public SchemaAttribute(string jc)
        {
            this.JC = jc;
        }

        /// <summary>
        /// The code passed in the attribute, for example "AL" on Alabama. Because Inherited is
        /// false, a subclass of a tagged class does not carry its code.
        /// </summary>
        public string JC { get; private set; }
    }
}
