namespace SELVARIA.UICommands {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class UICommands_Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal UICommands_Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AG.UICommands.UICommands_Resources", typeof(UICommands_Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string _2D_Barcode_Scanner {
            get {
                return ResourceManager.GetString("2D_Barcode_Scanner", resourceCulture);
            }
        }
        
        internal static string AlwaysOnTop {
            get {
                return ResourceManager.GetString("AlwaysOnTop", resourceCulture);
            }
        }
        
        internal static string AutoSaveComments {
            get {
                return ResourceManager.GetString("AutoSaveComments", resourceCulture);
            }
        }
        
        internal static string Comments {
            get {
                return ResourceManager.GetString("Comments", resourceCulture);
            }
        }
        
        internal static string ConfigurePort {
            get {
                return ResourceManager.GetString("ConfigurePort", resourceCulture);
            }
        }
        
        internal static string DailyReport {
            get {
                return ResourceManager.GetString("DailyReport", resourceCulture);
            }
        }
        
        internal static string Debug {
            get {
                return ResourceManager.GetString("Debug", resourceCulture);
            }
        }
        
        internal static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        internal static string ExportLog {
            get {
                return ResourceManager.GetString("ExportLog", resourceCulture);
            }
        }
        
        internal static string HideDebugCommand {
            get {
                return ResourceManager.GetString("HideDebugCommand", resourceCulture);
            }
        }
        
        internal static string HideResult {
            get {
                return ResourceManager.GetString("HideResult", resourceCulture);
            }
        }
        
        internal static string DalviViaReport {
            get {
                return ResourceManager.GetString("DalviViaReport", resourceCulture);
            }
        }
        
        internal static string LoadLicense {
            get {
                return ResourceManager.GetString("LoadLicense", resourceCulture);
            }
        }
        
        internal static string Magnetic_Stripe_Reader {
            get {
                return ResourceManager.GetString("Magnetic_Stripe_Reader", resourceCulture);
            }
        }
        
        internal static string OpenDataFolder {
            get {
                return ResourceManager.GetString("OpenDataFolder", resourceCulture);
            }
        }
        
        internal static string PleaseRestart {
            get {
                return ResourceManager.GetString("PleaseRestart", resourceCulture);
            }
        }
        
        internal static string PrintUponScan {
            get {
                return ResourceManager.GetString("PrintUponScan", resourceCulture);
            }
        }
        
        internal static string PuchaseLicense {
            get {
                return ResourceManager.GetString("PuchaseLicense", resourceCulture);
            }
        }
        
        internal static string RawLog {
            get {
                return ResourceManager.GetString("RawLog", resourceCulture);
            }
        }
        
        internal static string SaveComment {
            get {
                return ResourceManager.GetString("SaveComment", resourceCulture);
            }
        }
        
        internal static string SaveUnrecognized {
            get {
                return ResourceManager.GetString("SaveUnrecognized", resourceCulture);
            }
        }
        
        internal static string SerialPort {
            get {
                return ResourceManager.GetString("SerialPort", resourceCulture);
            }
        }
        
        internal static string ShowSplashScreen {
            get {
                return ResourceManager.GetString("ShowSplashScreen", resourceCulture);
            }
        }
        
        internal static string Sounds {
            get {
                return ResourceManager.GetString("Sounds", resourceCulture);
            }
        }
        
        internal static string ThrowException {
            get {
                return ResourceManager.GetString("ThrowException", resourceCulture);
            }
        }
        
        internal static string UniqueVisitorsList {
            get {
                return ResourceManager.GetString("UniqueVisitorsList", resourceCulture);
            }
        }
        
        internal static string WriteToLog {
            get {
                return ResourceManager.GetString("WriteToLog", resourceCulture);
            }
        }
    }
}
