/*
 * Flags for the character classes a field may hold; AN and ANS combine the single bits.
 */
using System;

namespace SELVARIA.AamvaPDF417
{
    [Flags]
    enum FieldType
    {
        Alpha = 1,
        Numeric = 2,
        Special = 4,
        A = Alpha,
        N = Numeric,
        S = Special,
        AN = Alpha | Numeric,
        ANS = Alpha | Numeric | Special
    }
}
