/*
 * Declares a single Process method that takes its input as an untyped object.
 */
namespace Shared
{
    public interface ICardIssuingService
    {        
        void Process(object data);
    }
}
