/*
 * Runs one face-recognition job: pathIN and pathOUT go to the wrapper, and its boolean result
 * chooses a saved or not-saved notification. When the job asks for it, the source image is deleted
 * whether recognition succeeded, failed or threw.
 */
namespace ImageProcessing
{
    using System;
    using System.IO;
    using System.Runtime.ExceptionServices;

    internal class FaceProcessing
    {
        /// <summary>
        /// Lets the catch below also receive corrupted-state exceptions, such as access violations,
        /// thrown from the wrapper.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        internal void CaptureFaceAndSaveIfOk(DataHelper data)
        {
            bool saved = false;

            try
            {
                using (FaceMasterWrapper wrapper = new FaceMasterWrapper())
                {
                    saved = wrapper.RecognizeFaceImage(data.pathIN, data.pathOUT);
                }
            }
            catch (Exception e)
            {
                ImageSaver.ShowNotificationError(e.Message, "The face was not recognized!");
                if (data._IsDeleteSourceImage)
                {
                    if (File.Exists(data.pathIN))
                    {
                        File.Delete(data.pathIN);
                    }
                }
                
                // Returning here skips the saved/not-saved notification, so a failed job shows
                // only the error.
                return;
            }
            
            if (saved)
            {
                ImageSaver.ShowNotification("Image Face with name " + data.pathOUT + " has been saved.", "Scan face completed");
            }
            else
            {
                ImageSaver.ShowNotification("Image Face with name " + data.pathOUT + " has been not saved.", "The face was not recognized!");
            }

            if (data._IsDeleteSourceImage)
            {
                if (File.Exists(data.pathIN))
                {
                    File.Delete(data.pathIN);
                }
            }
          
        }
    }
}
