/*
 * Creates card reader objects for the rest of the program: either a serial-port reader, or one of
 * several device readers loaded from assemblies by name. Both CreateReader overloads return a
 * ready reader or null, and they catch and log errors raised while building it, so callers must
 * check the result for null. The device overload looks up an assembly name and a type name in a
 * static table and creates that type through reflection. It then wires the caller's callback to
 * the reader's Loaded event and enables the reader.
 */
using System;
using System.Collections.Generic;
using SELVARIA.Shared;
using DalviVia.Configuration;
using System.Reflection;

namespace SELVARIA.MainWorkItemBase
{
    class CardReaderFactory
    {
        /// <summary>
        /// Maps each supported eReader value to an assembly name (Key) and a full type name
        /// (Value), and the device overload of CreateReader reads both. A new reader kind needs an
        /// entry here whose type derives from global::Shared.CardReader; otherwise the cast in
        /// CreateReader throws, and the caller gets null.
        /// </summary>
        static Dictionary<eReader, KeyValuePair<string, string>> ReaderCoresponding = new Dictionary<eReader, KeyValuePair<string, string>> {
                                                                                                                                     {eReader.RegulaReader,
                                                                                                                                                  new KeyValuePair<string, string>("DalviVia.RegulaModule",
                                                                                                                                                                                   "DalviVia.RegulaModule.RegulaCardReader")},
                                                                                                                                     {eReader.MmmPageReader,
                                                                                                                                                  new KeyValuePair<string, string>("DalviVia.MmmReader",
                                                                                                                                                                                   "DalviVia.MmmReader.MmmPageReader")},
                                                                                                                                    {eReader.EseekM280, 
                                                                                                                                                 new KeyValuePair<string, string>("DalviVia.EseekImageScanner",
                                                                                                                                                                                    "DalviVia.EseekImageScanner.EseekCardReader")},
                                                                                                                                    {eReader.MmmCR100,
                                                                                                                                        new KeyValuePair<string, string>("DalviVia.MmmReader",
                                                                                                                                                                           "DalviVia.MmmCardReader.MmmCardReader")} };

        /// <summary>
        /// Opens a reader on the named serial port and returns it only when it reports IsAvailable.
        /// If the port is unavailable, or construction or the availability check throws, any reader
        /// already built is disposed and null is returned.
        /// </summary>
        public static global::Shared.CardReader CreateReader(string portName, SerialPortSettings portSettings)
        {
            global::Shared.SerialReader reader = null;
            try
            {
                reader = new ReliableSerialReader(portName, portSettings);

                // An unavailable port yields null rather than an object that cannot read, and the
                // reader is disposed before the reference is dropped.
                if (!reader.IsAvailable)
                {
                    reader.Dispose();
                    reader = null;
                }
                return reader;
            }
            catch (Exception e)
            {
                Log.Instance.Error("Cannot create card reader.", e);
                // reader is non-null here only when the constructor succeeded and a later step,
                // such as reading IsAvailable, threw.
                if (reader != null)
                {
                    reader.Dispose();
                    reader = null;
                }
            }

            return null;
        }

        public static global::Shared.CardReader CreateReader(eReader key, Action<object> dataLoaded)
        {
            // A key with no entry in the table throws KeyNotFoundException from this lookup, which
            // is outside the try, so the exception reaches the caller without being logged.
            var assemblyName = ReaderCoresponding[key].Key;
            var typeName = ReaderCoresponding[key].Value;

            global::Shared.CardReader reader = null;
            try
            {
                // Loads the reader by name at runtime, so the assembly has to be resolvable next
                // to the application. Load or activation failures are logged, and the method
                // returns null.
                var instance = Activator.CreateInstance(Assembly.Load(assemblyName).GetType(typeName));
                if(instance != null)
                {
                    Console.WriteLine(instance.ToString());
                }
                else
                {
                    Console.WriteLine(typeName + " = Null");
                }
                // If the loaded type does not derive from CardReader, this cast throws
                // InvalidCastException, which is caught below, and reader stays null.
                reader = (global::Shared.CardReader)instance;
                // Only the Regula reader is checked this way: if it is still disabled right after
                // construction, it is disposed and treated as unavailable, so Loaded is never
                // attached and null is returned.
                if (key == eReader.RegulaReader && reader != null && !reader.Enabled)
                { 
                    reader.Dispose();
                    reader = null;
                }

                if (reader != null)
                { 
                    // The Loaded handler is attached before Enabled is set, so data arriving as
                    // soon as the reader is enabled still reaches dataLoaded.
                    reader.Loaded += new global::Shared.CardReader.LoadedEventHandler(data =>
                    { 
                        // The callback runs on whatever thread raises Loaded, and a null
                        // dataLoaded fails only when the first data arrives, not at creation.
                        dataLoaded.Invoke(data);
                    }); 
                    reader.Enabled = true; 
                }                

            }
            catch (Exception e)
            {
                Log.Instance.Error("Cannot create card reader.", e);
            }
            return reader;
        }
    }
}
