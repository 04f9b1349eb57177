/*
 * Declares an OCR module's contract: load images keyed by image type, run front and back passes,
 * check success, handle results.
 */
using ImageProcessing;
using System.Collections.Generic;

namespace DalviVia.RegulaModule
{
  public interface IOcrModule
  {
    bool IsOcrFinished { get; }
    bool TwoSidesOcr { get; }

    void LoadImages(Dictionary<ImagesType, byte[]> images);
    void TryOcrOnFrontImages();
    void TryOcrOnBackImages();
    bool OcrSuccess();
    void HandleResult();
  }
}
