/*
 * WCF contract over stored cards; only Find and Clear are marked as remote operations, so the Add
 * overloads are not exposed to clients.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace SELVARIA.Shared.DataService
{
    [ServiceContract]
    public interface ILoggingService
    {
        void Add(Card card);
        void Add(IEnumerable<Card> cards);

        [OperationContract]
        Card Find(string number, string jc);

        [OperationContract]
        void Clear();
    }
}
