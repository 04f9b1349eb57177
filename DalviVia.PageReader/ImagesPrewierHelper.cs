/*
 * Shows scanned images in a preview dialog so the user can pick which to keep, then drops the
 * rejected ones from the same dictionary. It also tests whether a dictionary holds any of six
 * particular image types.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ImageProcessing;

namespace DalviVia.PageReader
{
  public static class ImagesPrewierHelper
  {
    public static Dictionary<ImagesType, byte[]> LookScanImageMmmAndChooseSaved(
      Dictionary<ImagesType, byte[]> ListImages)
    {
      Application.EnableVisualStyles();
      // Null or empty input comes back unchanged, and no dialog is shown.
      if (ListImages == null || ListImages.Count <= 0)
        return ListImages;
      using (ShowImage showImage = new ShowImage(ListImages))
      {
        showImage.LoadText();
        showImage.ShowDialog();
        // The dialog's answers prune the caller's dictionary in place, and that same instance is
        // returned.
        return ImagesPrewierHelper.DeleteUnnecessaryImage(showImage.ListSaveImage, ListImages);
      }
    }

    private static Dictionary<ImagesType, byte[]> DeleteUnnecessaryImage(
      Dictionary<ImagesType, bool> answers,
      Dictionary<ImagesType, byte[]> ListImages)
    {
      // Only an explicit false removes an image; a type absent from the answers stays. For answers
      // {Normal: false, IrCenter: true}, only Normal is removed.
      if (answers.ContainsKey(ImagesType.IrCenter) && !answers[ImagesType.IrCenter])
        ListImages.Remove(ImagesType.IrCenter);
      if (answers.ContainsKey(ImagesType.UvLeft) && !answers[ImagesType.UvLeft])
        ListImages.Remove(ImagesType.UvLeft);
      if (answers.ContainsKey(ImagesType.Normal) && !answers[ImagesType.Normal])
        ListImages.Remove(ImagesType.Normal);
      if (answers.ContainsKey(ImagesType.ScanBarcode) && !answers[ImagesType.ScanBarcode])
        ListImages.Remove(ImagesType.ScanBarcode);
      if (answers.ContainsKey(ImagesType.UvCenter) && !answers[ImagesType.UvCenter])
        ListImages.Remove(ImagesType.UvCenter);
      if (answers.ContainsKey(ImagesType.UvRight) && !answers[ImagesType.UvRight])
        ListImages.Remove(ImagesType.UvRight);
      return ListImages;
    }

    public static bool IsMmmCardWithScanImage(Dictionary<ImagesType, byte[]> ListImages)
    {
      // A null dictionary throws here when Keys is read.
      return ImagesPrewierHelper.IsMmmCardWithScanImage(ListImages.Keys.ToArray<ImagesType>());
    }

    private static bool IsMmmCardWithScanImage(ImagesType[] keys)
    {
      // True if any of the six types pruned above is present.
      return keys.Contains<ImagesType>(ImagesType.Normal) || keys.Contains<ImagesType>(ImagesType.UvLeft) || keys.Contains<ImagesType>(ImagesType.IrCenter) || keys.Contains<ImagesType>(ImagesType.ScanBarcode) || keys.Contains<ImagesType>(ImagesType.UvCenter) || keys.Contains<ImagesType>(ImagesType.UvRight);
    }
  }
}
