namespace ImageProcessing
{
    /// <summary>
    /// A file given as its folder and its name.
    /// </summary>
    public class FileHelper
    {
        public string Directory;
        public string FileName;

        public FileHelper(string directory, string fileName)
        {
            Directory = directory;
            FileName = fileName;
        }

        public string GetFullPath()
        {
            return System.IO.Path.Combine(Directory, FileName);
        }
    }
}
