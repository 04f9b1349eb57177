using System;
using System.Diagnostics.Contracts;

namespace SELVARIA
{
    /// <summary>
    /// Wraps one card value together with how it was obtained, so a missing field can be told apart
    /// from one that was read as empty or filled in by other rules.
    /// </summary>
    public class IDCardField<T>
    {
        /// <summary>
        /// Protected so outside code must go through Encoded, Inferred or Nothing and every
        /// instance carries a trait that matches its value.
        /// </summary>
        protected IDCardField()
        {

        }

        /// <summary>
        /// Read-only outside the class; a field never changes after creation, so replacing a value
        /// means assigning a new IDCardField.
        /// </summary>
        public T Value { get; private set; }
        public FieldValueTrait ValueTrait { get; private set; }

        public static IDCardField<T> Encoded(T value)
        {
            return new IDCardField<T> { Value = value, ValueTrait = FieldValueTrait.Encoded };
        }

        public static IDCardField<T> Inferred(T value)
        {
            return new IDCardField<T> { Value = value, ValueTrait = FieldValueTrait.Inferred };
        }

        public static IDCardField<T> Nothing()
        {
            // Value stays at default(T), which is null for the reference and nullable types this
            // class is used with.
            return new IDCardField<T> { ValueTrait = FieldValueTrait.Nothing };
        }

        public override string ToString()
        {
            // Nothing and a null value both print as an empty string, so ToString cannot tell a
            // missing field from a null Encoded or Inferred one; check ValueTrait for that.
            if (ValueTrait == FieldValueTrait.Nothing || Value == null)
                return string.Empty;
            else if (Value is DateTime?)
                return ((DateTime?)(object)Value).Value.ToString("MMddyyyy");
            else
                return Value.ToString();
        }
    }

    /// <summary>
    /// Represents how a card field value was obtained. 
    /// </summary>
    public enum FieldValueTrait
    {
        /// <summary>
        /// The value was absent from encoded data. So if there wasn't a birthdate then birthdate would be empty. 
        /// </summary>
        Nothing = 0,
        /// <summary>
        /// The value as extracted from the encoded data.
        /// </summary>
        Encoded,
        /// <summary>
        /// The value is not present in the encoded data so we fill it based on other logic. For example if uncompliant then the zipcode might be modified. 
        /// Since it was not present in the encoded data the value is Inferred. US CountryCode when the data does not have that value for compliant card. 
        /// Or a Canadian province determined by the postal code.
        /// </summary>
        Inferred,
    }
}
