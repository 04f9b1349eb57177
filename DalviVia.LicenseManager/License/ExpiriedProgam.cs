/*
 * Holds the result of a support-expiry check, a state and a count of remaining days, and turns it
 * into the caption and message text for a warning. A new object is not expired with restDay at -1,
 * and the caller sets both public fields before asking for text. GetMessage prefers text read from
 * a file chosen by the state. It falls back to the built-in message when the file is missing or
 * unreadable, or when the state is neither expired nor almost expired.
 */
using System;
using System.Linq;
using System.IO;

namespace DalviVia.LicenseManager.License
{  
    public class ExpiriedProgam
    {
        /// <summary>
        /// These are relative file names, so they resolve against the process's current working
        /// directory when opened.
        /// </summary>
        private string AlmostExpiriedProgramPath = "wfmsg1.msg";
        private string ExpiriedProgramPath = "wfmsg2.msg";
        string defaultMessage = "To continue enjoying the latest WizzForms updates, ID format releases, new features, and round-the-clock technical support from store.example you will need to purchase our yearly update and support plan. Please note that while this plan is super helpful and ensures complete compatibility with all newly released IDs, it is optional.  If you have any questions about what this plan covers, just give us a call at 555.010.0100 or shoot us an email at orders@store.example." + Environment.NewLine + "Thanks again and we hope to hear from you soon!";


        //field
        public int restDay;
        public ExpirProgam state;

        //constructor
        public ExpiriedProgam()
        {
            state = ExpirProgam.NotExpiried;
            // -1 marks that no day count has been computed; a real count is only assigned together
            // with the almost-expired state.
            restDay = -1;
        }

        public bool IsNecessaryUpdate()
        {
            return (state == ExpirProgam.AlmostExpiried) || (state == ExpirProgam.Expiried);
        }

        public string GetCaption()
        { 
            // The day count appears only in the almost-expired caption; the not-expired state
            // yields an empty caption.
            if (state == ExpirProgam.AlmostExpiried)
                return "Oh no!  Your WizzForms technical and update support is set to expire in " + restDay + " days!";
            else if (state == ExpirProgam.Expiried)
                return "Oh no!  Your WizzForms support has expired!";
            else
                return String.Empty;
        }

        public string GetMessage()
        {
            string message = GetMessageFromFile();
            // An empty file also leads to the default text, because empty content looks the same
            // as a failed read here.
            if (message == String.Empty)
                message = defaultMessage;
            return message;
        }

        private string GetMessageFromFile()
        {
            string message = String.Empty;
            string fileName = String.Empty;
            if (state == ExpirProgam.Expiried)
                fileName = ExpiriedProgramPath;
            else if (state == ExpirProgam.AlmostExpiried)
                   fileName = AlmostExpiriedProgramPath;
               else 
                return String.Empty;

            StreamReader sr = null;
            try
            { 
                // Any failure to open or read the file, such as a missing file, returns empty so
                // GetMessage uses the default message.
                sr = new StreamReader(fileName);
                message = sr.ReadToEnd();
            }
            catch(Exception)
            {
                   return String.Empty;
            }
            finally
            {
                if(sr != null)
                    sr.Close();
                }
            return message;
        }
    }

}
