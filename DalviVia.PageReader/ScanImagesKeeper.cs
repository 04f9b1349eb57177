/*
 * Keeps scan images keyed by image type in one shared, lazily created instance, filters them by
 * the assembly settings and external config, and passes what is left to ImageSaver. Callers fill
 * Images, call one of the save methods, and call Refresh to empty the dictionary between scans.
 * Nothing in this class adds images except the passport visible image that SaveImages restores.
 */
using System.Collections.Generic;
using ImageProcessing;
using DalviVia.Configuration.WizzForms;

namespace DalviVia.PageReader
{
    /// <summary>
    /// This class contains logic for saving gained scan images
    /// </summary>
	public class ScanImagesKeeper
	{
        /// <summary>
        /// Dictionary(ImageType, imageData).
        /// </summary>
		public Dictionary<ImagesType, byte[]> Images;

		private static ScanImagesKeeper _instance;


        /// <summary>
        /// Singleton
        /// </summary>
		public static ScanImagesKeeper Instance
		{
			get
			{
				// Created on first access and reused afterwards, so every caller works on the same
				// Images dictionary.
				return _instance ?? (_instance = new ScanImagesKeeper());
			}
		}

		private ScanImagesKeeper()
		{
			Images = new Dictionary<ImagesType, byte[]>();
		}

        /// <summary>
        /// Clear Images
        /// </summary>
        public void Refresh()
		{
            Images.Clear();
		}

        /// <summary>
        /// Saves newly acquired images
        /// </summary>
        public void SaveImages(bool isMRZ, bool waitAddImage, bool needSave = false)
		{
            if (Images.Count == 0)
				return;

			// The visible image of an MRZ passport scan is set aside here so it can be put back
			// after filtering, clearing or the dialog remove it.
			var firstImage = default(byte[]);

			if (_cfg.AutoCaptureSingleImageForPassports && isMRZ && Images.ContainsKey(ImagesType.Visible))
				firstImage = Images[ImagesType.Visible];
                
			if (ExternalConfig.EnableFrontSave)
			{
				// On the front, the visible image also survives when only
				// AutoCaptureSingleImageForPassports is on; the back check uses NormalImage alone.
				if (!(_cfg.NormalImage || _cfg.AutoCaptureSingleImageForPassports) && Images.ContainsKey(ImagesType.Visible))
					Images.Remove(ImagesType.Visible);

				if (!_cfg.IrImage && Images.ContainsKey(ImagesType.IR))
					Images.Remove(ImagesType.IR);

				if (!_cfg.UvImage && Images.ContainsKey(ImagesType.UV))
					Images.Remove(ImagesType.UV);
			}
            else
            {
                // With front saving disabled, all three front image types are dropped whatever the
                // image settings say.
                if (Images.ContainsKey(ImagesType.Visible))
                    Images.Remove(ImagesType.Visible);

                if (Images.ContainsKey(ImagesType.IR))
                    Images.Remove(ImagesType.IR);

                if (Images.ContainsKey(ImagesType.UV))
                    Images.Remove(ImagesType.UV);
            }

			if (ExternalConfig.EnableBackSave)
			{
				if (!_cfg.NormalImage && Images.ContainsKey(ImagesType.BackVisible))
					Images.Remove(ImagesType.BackVisible);

				if (!_cfg.IrImage && Images.ContainsKey(ImagesType.BackIR))
					Images.Remove(ImagesType.BackIR);

				if (!_cfg.UvImage && Images.ContainsKey(ImagesType.BackUV))
					Images.Remove(ImagesType.BackUV);
			}
            else
            {
                if (Images.ContainsKey(ImagesType.BackVisible))
                    Images.Remove(ImagesType.BackVisible);

                if (Images.ContainsKey(ImagesType.BackIR))
                    Images.Remove(ImagesType.BackIR);

                if (Images.ContainsKey(ImagesType.BackUV))
                    Images.Remove(ImagesType.BackUV);
            }

			// Everything is discarded unless auto-save is on, the caller is waiting for another
			// image, or the caller forces the save.
			if (!_cfg.AutoSaveImg && !waitAddImage && !needSave)
                Images.Clear();

			// The dialog returns the dictionary to keep, which replaces Images.
			if (Images.Count > 0 && _cfg.ShowSaveImageDialog)
				Images = ImagesPrewierHelper.LookScanImageMmmAndChooseSaved(Images);

			// Example: auto-save off, both flags false, passport with MRZ, so Images was cleared
			// at the step above, yet the visible image is added back and saved alone.
			if (_cfg.AutoCaptureSingleImageForPassports && isMRZ && firstImage != null && !Images.ContainsKey(ImagesType.Visible))
				Images.Add(ImagesType.Visible, firstImage);

            if (Images.Count > 0)
            {
                var convImagesDict = new Dictionary<string, byte[]>();
                foreach (var keyValuePair in Images)
                {
                    // The saver takes string keys, so each image type is mapped to its string
                    // name.
                    convImagesDict.Add(ImageTypeCorresponding.GetCorrespondString(keyValuePair.Key), keyValuePair.Value);
                }
                ImageSaver.SaveScanImage(convImagesDict, ImageProcessing.Readers.SDK);
            }
        }

        /// <summary>
        /// Front page images save
        /// </summary>
        public void SaveFront()
        {
            // Without a visible image this does nothing.
            if (!Images.ContainsKey(ImagesType.Visible))
            {
                return;
            }

            ImageSaver.SaveScanImage(
                Images[ImagesType.Visible],
                ImageProcessing.Readers.SDK,
                false,
                EUnrecognizedImages.Unrecognized);
        }

        public void SaveAsUnrecognized()
        {
            // Remove on an absent key just returns false, so any mix of image types is accepted;
            // visible images on both sides remain.
            Images.Remove(ImagesType.IR);
            Images.Remove(ImagesType.BackIR);
            Images.Remove(ImagesType.UV);
            Images.Remove(ImagesType.BackUV);

            if (Images.Count > 0)
            {
                // Unlike SaveImages, the type-keyed dictionary is passed as is, flagged as
                // unprocessed.
                ImageSaver.SaveScanImage(Images, Readers.SDK, false, EUnrecognizedImages.Unprocessed);
            }
        }
        
        private static AssemblySettings _cfg = AssemblySettings.Default;
	}
}
