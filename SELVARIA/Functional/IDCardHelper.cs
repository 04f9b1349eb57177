using System;

namespace SELVARIA.Functional
{
    /// <summary>
    /// Helpers that build IDCardField values and read them back, treating a null field as Nothing.
    /// </summary>
    public static class IDCardHelper
    {
        /// <summary>
        /// The field when it was read from the card, otherwise Nothing.
        /// </summary>
        public static IDCardField<T> Encoded<T>(this IDCardField<T> field)
        {
            return field != null && field.ValueTrait == FieldValueTrait.Encoded ? field : IDCardField<T>.Nothing();
        }

        /// <summary>
        /// The field when it was read from the card or inferred, otherwise Nothing.
        /// </summary>
        public static IDCardField<T> EncodedOrInferred<T>(this IDCardField<T> field)
        {
            return field != null && field.ValueTrait != FieldValueTrait.Nothing ? field : IDCardField<T>.Nothing();
        }

        /// <summary>
        /// The value, or defaultValue when the field is null or Nothing.
        /// </summary>
        public static T Return<T>(this IDCardField<T> field, T defaultValue = default(T))
        {
            return field != null && field.ValueTrait != FieldValueTrait.Nothing ? field.Value : defaultValue;
        }

        /// <summary>
        /// f applied to o, or default when o is null.
        /// </summary>
        public static TOut With<TIn, TOut>(this TIn o, Func<TIn, TOut> f) where TIn : class
        {
            return o == null ? default(TOut) : f(o);
        }

        public static string RemoveSuffix(string name)
        {
            return IdentityCardPresenter.RemoveSuffix(name);
        }

        public static IDCardField<string> AsEncodedOrEmpty(this string value)
        {
            return IDCardField<string>.Encoded(value ?? string.Empty);
        }

        public static IDCardField<string> AsInferredOrEmpty(this string value)
        {
            return IDCardField<string>.Inferred(value ?? string.Empty);
        }

        public static IDCardField<T> AsNothing<T>(this T value)
        {
            return IDCardField<T>.Nothing();
        }

        public static IDCardField<T> AsEncodedOrNothing<T>(this T value, Func<T, bool> hasValue)
        {
            return hasValue(value) ? IDCardField<T>.Encoded(value) : IDCardField<T>.Nothing();
        }

        public static IDCardField<T> AsInferred<T>(this T value)
        {
            return IDCardField<T>.Inferred(value);
        }
    }
}
