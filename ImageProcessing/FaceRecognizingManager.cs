namespace ImageProcessing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Single shared instance that queues face jobs and runs them one after another on a background
    /// task.
    /// </summary>
    public class FaceRecognizingManager : IDisposable
    {
        private Queue<DataHelper> queue;
        private Task _queueManager;
        private FaceProcessing Recognizer;
        private static FaceRecognizingManager _manager;

        public static FaceRecognizingManager Manager
        {
            // Created on first access.
            get { return _manager ?? (_manager = new FaceRecognizingManager()); }
        }

        private FaceRecognizingManager()
        {
            queue = new Queue<DataHelper>();
            
            Recognizer = new FaceProcessing();
        }

        /// <summary>
        /// Only drops pending jobs. A job already dequeued still runs to the end.
        /// </summary>
        public void Dispose()
        {
            lock (queue)
                queue.Clear();
        }

        private void StartQueueManager()
        {
            // Called under the queue lock. A worker is kept in _queueManager until it finds the queue
            // empty; it drains everything queued, so no second worker is started.
            if (_queueManager != null)
                return;

            Console.WriteLine("Manager Init");

            _queueManager = new Task(() =>
            {
                // The worker stops once the queue is empty, and the next CaptureFace starts a new
                // one. A job that fails does not stop it.
                while (true)
                {
                    DataHelper job;
                    lock (queue)
                    {
                        if (queue.Count == 0)
                        {
                            _queueManager = null;
                            break;
                        }
                        job = queue.Dequeue();
                    }

                    var startTime = DateTime.Now;
                    Console.WriteLine("Start face capturing: " + startTime);

                    try
                    {
                        Recognizer.CaptureFaceAndSaveIfOk(job);
                    }
                    catch (Exception e)
                    {
                        // A source image that cannot be deleted ends its own job only.
                        ImageSaver.ShowNotificationError(e.Message, "The face job failed!");
                    }

                    Console.WriteLine("Total Capturing Time: " + DateTime.Now.Subtract(startTime));
                    Thread.Sleep(250);
                }

                Console.WriteLine("Stop Face Capturing Manager: " + DateTime.Now);
            });

            _queueManager.Start();
        }

        [HandleProcessCorruptedStateExceptions]
        public void CaptureFace(FileHelper pathCard, FileHelper path, bool isDeleteSource)
        {
            // Without an output folder the user is warned and nothing is queued.
            if (string.IsNullOrEmpty(path.Directory))
            {
                CustomStaticMessageBox.Show("Please select a folder to save the images to the menu 'image Scanning/Save ID image to...'", "Warning");
                return;
            }

            if (!Directory.Exists(path.Directory))
            {
                Directory.CreateDirectory(path.Directory);
            }

            var dataHelper = new DataHelper(pathCard.GetFullPath(), path.GetFullPath(), isDeleteSource);
            lock (queue)
            {
                queue.Enqueue(dataHelper);

                // Only the job that makes the queue non-empty starts a worker, unless one is still
                // running. Later jobs are picked up by the running loop.
                if (queue.Count == 1)
                    StartQueueManager();
            }
        }  
    }
}
