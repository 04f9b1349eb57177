namespace ImageProcessing
{
    /// <summary>
    /// Kind of a scan image. The readers and the preview name the same image differently, so those
    /// names are aliases of one value; a back-side image is the negated value of its front one.
    /// </summary>
    public enum ImagesType
    {
        /// <summary>Front, white light.</summary>
        Visible = 1,
        ImageFront = Visible,
        Normal = Visible,

        /// <summary>Front, infrared.</summary>
        IR = 2,
        FrontIR = IR,
        IrCenter = IR,

        /// <summary>Front, ultraviolet.</summary>
        UV = 3,
        FrontUV = UV,
        UvCenter = UV,

        UvLeft = 4,
        UvRight = 5,
        ScanBarcode = 6,

        /// <summary>Back, white light.</summary>
        BackVisible = -Visible,
        ImageRear = BackVisible,
        ReverseBack = BackVisible,

        /// <summary>Back, infrared.</summary>
        BackIR = -IR,
        RearIR = BackIR,
        IRReverseBack = BackIR,

        /// <summary>Back, ultraviolet.</summary>
        BackUV = -UV,
        RearUV = BackUV,
        UVReverseBack = BackUV
    }
}
