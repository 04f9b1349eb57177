/*
 * Splits an embedded SQL resource into versioned upgrade steps, each starting at a comment line
 * that carries a three-part version number. The private GetUpgradeInfo parses every section
 * lazily, and the public overload passes on only the sections newer than the database version.
 * GetScript returns a whole resource as one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;

namespace DataStore.DatabaseSqlExpress
{
    /// <summary>
    /// Content information for Upgrade database
    /// </summary>
    public class UpgradeInfo
    {
        public System.Version Version { get; set; }
        public String SQLScript { get; set; }

        /// <summary>
        /// Return list of UpgradeInfo since beginVersion from resourceFile.
        /// </summary>
        /// <param name="resourceName">Resource name</param>
        /// <param name="beginVersion">Binary version of database</param>
        /// <returns></returns>
        public static IEnumerable<UpgradeInfo> GetUpgradeInfo(String resourceName, Version beginVersion)
        {
			// Yields an item only when its version is greater than beginVersion and than every
			// version already yielded. Starting at 1.0.0 with sections 1.0.0, 1.1.0, 1.0.5 and
			// 1.2.0, it yields 1.1.0 and 1.2.0.
			Version CreateFrom = beginVersion;
			using (IEnumerator<UpgradeInfo> EnumUpgradeInfo = UpgradeInfo.GetUpgradeInfo(resourceName).GetEnumerator())
			{
				while (EnumUpgradeInfo.MoveNext())
				{
					UpgradeInfo CurrentItem = EnumUpgradeInfo.Current;
					if (CurrentItem.Version > CreateFrom)
					{
						CreateFrom = CurrentItem.Version;
						yield return CurrentItem;
					}
				}
			}
        }
		
        private static IEnumerable<UpgradeInfo> GetUpgradeInfo(String resourceName) 
        {
			Regex regex = new Regex(@"^/\*.*Version:[ ]*(?<Version>\d+\.\d+\.\d+).*\*/$");
			
			Assembly assembly = Assembly.GetExecutingAssembly();
			// The resource stream opens only when enumeration starts, and it closes when
			// enumeration ends or the enumerator is disposed.
			using (System.IO.Stream streamScript = assembly.GetManifestResourceStream(resourceName))
			using (System.IO.StreamReader streamReader = new System.IO.StreamReader(streamScript))
			{
				Version version = null;
				String sqlScript = String.Empty;
				String line = String.Empty;
				
				while (!streamReader.EndOfStream)
				{
					line = streamReader.ReadLine();
					// A marker line closes the previous section. Lines before the first marker are
					// ignored, and each kept line gets a newline appended.
					if (regex.IsMatch(line))
					{
						if (version != null)
						{
							yield return new UpgradeInfo() { Version = version, SQLScript = sqlScript };
						}
						version = new Version(regex.Match(line).Groups["Version"].Value);
						sqlScript = String.Empty;
					}
					else if (version != null)
					{
						sqlScript += line + Environment.NewLine;
					}
				}
				// The last section has no closing marker, so it is yielded after the stream ends.
				if (version != null)
				{
					yield return new UpgradeInfo() { Version = version, SQLScript = sqlScript };
				}
			}
		}

        public static String GetScript(String ResourceName)
        {
            string result = string.Empty;
            using (System.IO.Stream strRes = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName))
            using (System.IO.StreamReader myReader = new System.IO.StreamReader(strRes))
            {
                result = myReader.ReadToEnd();
            }
            return result;
        }
    }
}
