/*
 * Copies same-named public properties from any object into a new T. It unwraps IDCardField values
 * of string and common nullable types before assigning them.
 */
using System;
using System.Linq;
using System.Reflection;


namespace SELVARIA
{
    public static class SmartCopy
    {
        public static T CopyProperties <T>(this object original) where T : new()
        {
            var copy = new T();
            var copyProperties = copy.GetType().GetProperties();
            var originalProperties = original.GetType().GetProperties();

            foreach (PropertyInfo dp in copyProperties)
            {
                // SingleOrDefault throws if the source exposes two public properties with the same
                // name, such as a base property hidden by a derived one.
                var foundPropInfo = originalProperties.Where((s,i) => dp.Name == s.Name && dp.MemberType == s.MemberType).SingleOrDefault();

                if (foundPropInfo != null)
                {
                    var foundPropertyValue = foundPropInfo.GetValue(original,null);
                    // Each wrapper type is tried in turn, and the first match assigns the
                    // unwrapped value. Otherwise the raw value is assigned, which throws if its
                    // type does not fit the target property.
                    if (!TrySetIDCardField<T, DateTime?>(foundPropertyValue, dp, ref copy) &&
                        !TrySetIDCardField<T, string>(foundPropertyValue, dp, ref copy) &&
                        !TrySetIDCardField<T, char?>(foundPropertyValue, dp, ref copy) &&
                        !TrySetIDCardField<T, Guid?>(foundPropertyValue, dp, ref copy) &&
                        !TrySetIDCardField<T, bool?>(foundPropertyValue, dp, ref copy) &&
                        !TrySetIDCardField<T, int?>(foundPropertyValue, dp, ref copy))
                    {
                        dp.SetValue(copy,foundPropertyValue,null);
                    }
                }
            }
            return copy;
        }

        private static bool TrySetIDCardField<T, T1> (object value, PropertyInfo dp, ref T copy)
        {
            // A null value, or a wrapper of another type, returns false so that the caller tries
            // the next type.
            var cv = value as IDCardField<T1>;
            if (cv != null)
            {
                dp.SetValue(copy, cv.Value, null);
            }

            return cv != null;
        }
    }
}
