/*
 * Extension methods that compute an age in whole years from a birth date, plus a helper that
 * fetches a short version string over HTTP.
 */
using System;
using System.Text;
using System.IO;
using System.Net;

namespace SELVARIA.Shared
{
    public static class StaticMethods
    {
        public static int CalculateAge(this DateTime bday)
        {
            DateTime today = DateTime.Now;
            int age = today.Year - bday.Year;
            // Subtracts one when this year's birthday is still ahead: for someone born in June and
            // checked in March 24 years later, 24 becomes 23.
            if ( today < bday.AddYears(age))
                age--;
            return age;
        }
        public static int? CalculateAge(this DateTime? bday)
        {
            if(bday.HasValue)
                return bday.Value.CalculateAge();
            return null;
        }
        public static string GetVersion(Uri uri)
        {
            WebRequest req = WebRequest.Create(uri);
            req.Method = "GET";
            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            var buff = new byte[32];
            int bytesCount;
            using (Stream stream = response.GetResponseStream())
                bytesCount = stream.Read(buff, 0, buff.Length);
            return Encoding.UTF8.GetString(buff, 0, bytesCount).Trim('\n', '\r').Trim();
        }
    }
}
