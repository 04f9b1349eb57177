/*
 * A single check over a parsed card that answers true, false or null.
 */
using System;

namespace SELVARIA.IDFormatValidity
{
    interface ICheckIdFormat
    {
        Boolean? Check(IAamvaDriverLicense card);
    }
}
