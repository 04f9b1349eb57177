/*
 * Turns raw scan data into Card objects and announces the outcome through the CAB event broker.
 * Process accepts either text or an IcardReaderResult that parses itself. Text may first be
 * rewritten to the credit-card name format, then it is parsed by CommonParser and converted
 * through an AamvaCard. Every outcome goes through PublishResult, which raises CardCreated with
 * the raw text and the card, or CardParsingError with the raw text when there is no card. The text
 * path also overwrites the static ExternalConfig Number, FirstName and LastName fields on each
 * scan.
 */
using System;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;
using System.Text.RegularExpressions;
using SELVARIA.Shared;
using DalviVia.Configuration.WizzForms;
namespace SELVARIA.Parsers
{
    public class CardIssuingService : global::Shared.ICardIssuingService
    {
        [EventPublication("event://CardCreated")]
        public event EventHandler<DataEventArgs<Tuple<string, Card>>> CardCreated;
        [EventPublication("event://CardParsingErrorEvent")]
        public event EventHandler<DataEventArgs<string>> CardParsingError;

        private void OnCardCreateEvent(string rawData, Card card)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list, even if a subscriber detaches in between.
            EventHandler<DataEventArgs<Tuple<string, Card>>> temp = CardCreated;

            if(temp != null)
            {
                var _tuple = new Tuple<string,Card>(rawData,card);
                temp(this, new DataEventArgs<Tuple<string, Card>>(_tuple));
            }
        }

        private void OnCardParsingError(string unprocessedText)
        {
            EventHandler<DataEventArgs<string>> temp = CardParsingError;

            if (temp != null)
            {
                temp(this, new DataEventArgs<string>(unprocessedText));
            }
        }

        /// <summary>
        /// The string check and the IcardReaderResult check both run, one after the other; any
        /// other type, or null, is ignored and raises no event.
        /// </summary>
        public void Process(object data)
        {
            var stringData = data as string;
            if(stringData != null)
            {
                string normalizedData = PreHandleTextRawDataForCreditCards(stringData);
                // On this path a string always leads to CardCreated, because Process(string)
                // assigns a card in every branch. A failed parse gives a card with DataType
                // unrecognized, not a CardParsingError.
                Process(normalizedData);
            }

            var result = data as IcardReaderResult;
            if(result != null)
            {
                Process(result);
            }
        }

        private void Process(string text)
        {
            ParserResult result = null;
            Card card = null;
            AamvaCard aamva = null;

            try
            {
                // Any exception from parsing or copying is caught and ignored, which leaves aamva
                // null, so the scan falls through to the unrecognized branch below.
                result = CommonParser.Parse(text);
                if(result != null && result.IdentityCardPresenter != null)
                {
                    var presenter = result.IdentityCardPresenter;
                    aamva = presenter == null ? null : SmartCopy.CopyProperties<AamvaCard>(presenter);
                }
            }
            catch(Exception)
            {
            }

            if(aamva != null)
            {
                // When credit parsing is disabled, a credit card is still published, but as an
                // Unknown card, so the shared ExternalConfig fields are reset as for any Unknown card.
                if((!ExternalConfig.EnableCreditCardParse) && aamva.DocumentType == "CC")
                {
                    card = new Card();
                    card.DataType = TypeScan.unrecognized;
                    ExternalConfig.Number = string.Empty;
                    ExternalConfig.FirstName = string.Empty;
                    ExternalConfig.LastName = string.Empty;
                    Logger.Instance.Write("CardIssuingService.Process() - CommonParser - CC but not allowed");
                } 
                else
                {
                    card = Card.FromAamva(aamva);

                    // Null name fields are stored as empty strings, so ExternalConfig does not
                    // hold null after a text scan.
                    ExternalConfig.Number = card.Number ?? string.Empty;
                    ExternalConfig.FirstName = card.FirstName ?? string.Empty;
                    ExternalConfig.LastName = card.LastName ?? string.Empty;
                }
            }
            else
            {
                card = new Card();
                card.DataType = TypeScan.unrecognized;

                ExternalConfig.Number = string.Empty;
                ExternalConfig.FirstName = string.Empty;
                ExternalConfig.LastName = string.Empty;
            }
            
            PublishResult(text, card);
            Logger.Instance.Write("CardIssuingService.Process() - PublishResult - ok");
        }

        private void Process(IcardReaderResult result)
        {
            Logger.Instance.Write("CardIssuingService.Process() IcardReaderResult");
            var card = result.Parse();
            // When the reader result cannot be parsed, the null card is published as
            // CardParsingError with the raw text, so subscribers still learn of that scan.
            PublishResult(result.RawResult, card);
            // The success line is logged only when a card came back; PublishResult has already
            // raised an event in either case.
            if (card == null)
            {
                return;
            }

            Logger.Instance.Write("CardIssuingService.Process() IcardReaderResult - ok");
        }

        private void PublishResult(string text, Card card)
        {
            Logger.Instance.Write("CardIssuingService.PublishResul()");
            if(card != null)
            {
                OnCardCreateEvent(text, card);
            }
            else
            {
                OnCardParsingError(text);
            }
        }

        /// <summary>
        /// Returns the input unchanged unless it looks like credit-card track text whose name field
        /// has no '/'. In that case the regex splits the name at its first whitespace into surname
        /// and given name, and NormalizeData joins them with '/'. For example, %B1234567^DOE
        /// JOHN^2512101 becomes %B1234567^DOE/JOHN^2512101. Any exception leaves the original text.
        /// </summary>
        private string PreHandleTextRawDataForCreditCards(string text)
        {
            string normalizedData = text;

            try
            {
                if(FirstCheckingCreditCardForSpace(text))
                {
                    Logger.Instance.Write("CardIssuingService.Process() - FirstCheckingCreditCardForSpace");
                    Match m = Regex.Match(text, @"%B(?<PAN>\d{7,19})\^(?<CC>\d{3})?(?<SURNAME>.+?)\s(?<NAME>.*?)\^(\^|(?<EY>\d\d)(?<EM>\d\d))(\^|(?<SC>\d{3}))(?<DD>\d*)?");
                    if(m.Success)
                    {
                        string surname = m.Groups["SURNAME"].ToString();
                        // TrimEnd with an empty array trims trailing whitespace from the given
                        // name.
                        string name = m.Groups["NAME"].ToString().TrimEnd(new char[0]);
                        normalizedData = NormalizeData(text, surname, name);
                    }
                    Logger.Instance.Write("CardIssuingService.Process() - FirstCheckingCreditCardForSpace - ok");
                }
            }
            catch(Exception)
            {
            }

            return normalizedData;
        }

        /// <summary>
        /// Rebuilds the track from the first and third '^' fields around the new name. It depends
        /// on the text having exactly three fields, which FirstCheckingCreditCardForSpace has
        /// already confirmed.
        /// </summary>
        private string NormalizeData(string rawData, string surname, string name)
        {
            string[] fields = rawData.Split('^');
            return fields[0] + "^" + surname + "/" + name + "^" + fields[2];
        }

        /// <summary>
        /// Returns true only for text that starts with %B, has exactly two '^' separators, and has
        /// no '/' in its middle field, so a name already in SURNAME/NAME form is left alone.
        /// </summary>
        private bool FirstCheckingCreditCardForSpace(string rawData)
        {
            if(string.IsNullOrEmpty(rawData))
            {
                return false;
            }
            if(rawData.Length < 2)
            {
                return false;
            }
            if(!rawData.StartsWith("%B"))
            {
                return false;
            }
            var fields = rawData.Split('^');
            if(fields.Length != 3)
            {
                return false;
            }
            return !fields[1].Contains("/");
        }
    }
}
