using System;
namespace SELVARIA
{
    /// <summary>
    /// Bit flags: a value can be both Encoded and Inferred, and Nothing is the empty set.
    /// </summary>
    [Flags]
    public enum FieldValueTrait
    {
        Nothing = 0,
        Encoded = 1,
        Inferred = 2
    }
}
