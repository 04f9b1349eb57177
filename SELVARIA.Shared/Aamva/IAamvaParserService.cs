/*
 * WCF service contract whose single operation parses a text string into an AamvaCard.
 */
using System;
using System.ServiceModel;
using AamvaDriverLicense = SELVARIA.AamvaCard;

namespace Aamva
{
    [ServiceContract]
    public interface IAamvaParserService
    {
        [OperationContract]
        AamvaDriverLicense Parse(String text);
    }
}
