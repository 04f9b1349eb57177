namespace ImageProcessing
{
    /// <summary>
    /// The name an image kind gets in the saved file names; one distinct name per kind, and every
    /// back-side name starts with "Back".
    /// </summary>
    public static class ImageTypeCorresponding
    {
        public const string BackPrefix = "Back";

        public static string GetCorrespondString(ImagesType type)
        {
            switch (type)
            {
                case ImagesType.Visible: return "Front";
                case ImagesType.IR: return "FrontIR";
                case ImagesType.UV: return "FrontUV";
                case ImagesType.UvLeft: return "FrontUVLeft";
                case ImagesType.UvRight: return "FrontUVRight";
                case ImagesType.ScanBarcode: return "Barcode";
                case ImagesType.BackVisible: return BackPrefix;
                case ImagesType.BackIR: return BackPrefix + "IR";
                case ImagesType.BackUV: return BackPrefix + "UV";
                default: return ((int)type < 0 ? BackPrefix : "Image") + (int)type;
            }
        }
    }
}
