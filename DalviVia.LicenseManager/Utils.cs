/*
 * Reports whether the loaded license grants the Plus edition or a higher one.
 */
using DalviVia.LicenseManager.License;

namespace DalviVia.LicenseManager
{
    public static class Utils
    {
        public static bool IsPlusEditionOrHigher()
        {
            var licEdition = License.License.Edition;
            if (licEdition == null)
                return false;
            // Comparing a nullable enum uses its underlying values, and null, meaning no valid
            // license, gives false.
            return licEdition >= ProductEdition.Plus;
        }
    }
}
