/*
 * Declares an empty public class whose constructor does nothing.
 */
using System.Windows.Forms; 

namespace DalviVia.PageReader
{
    public class ScanProcessorTest
    {   

        public ScanProcessorTest()
        {
        }
    }

}
