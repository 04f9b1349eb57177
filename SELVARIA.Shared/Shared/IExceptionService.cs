/*
 * Declares turning an exception into a details string, and sending an exception with details and a
 * description.
 */
using System;

namespace Shared
{
    public interface IExceptionService
    {        
        String CreateExceptionDetails(Exception e);

        void SendException(Exception e, String details, String description);
    }
}
