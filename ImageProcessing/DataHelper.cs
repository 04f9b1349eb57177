namespace ImageProcessing
{
    /// <summary>
    /// One queued face job: the document image to read, the face image to write, and whether the
    /// document image is deleted afterwards.
    /// </summary>
    internal class DataHelper
    {
        internal string pathIN;
        internal string pathOUT;
        internal bool _IsDeleteSourceImage;

        internal DataHelper(string pathIN, string pathOUT, bool isDeleteSourceImage)
        {
            this.pathIN = pathIN;
            this.pathOUT = pathOUT;
            _IsDeleteSourceImage = isDeleteSourceImage;
        }
    }
}
