/*
 * Two result codes, Success as zero and Error as one, declared as flags.
 */
using System;
using SELVARIA.AamvaPDF417;

namespace SELVARIA.aamva_parser
{
    [Flags]
    enum ErrorType
    {
        Success = 0,
        Error = 1
    }
}
