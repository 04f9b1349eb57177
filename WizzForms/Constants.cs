/*
 * String keys for the menus and some of their context menus; each context key is the plain key
 * with a Context_ prefix.
 */
namespace SELVARIA {
    /// <summary>
    /// The fields are static but not const or readonly, so code can reassign them at runtime and
    /// later readers see the new value.
    /// </summary>
    public static class Constants
    {
        public static string FileMenuItem = "File";
        public static string ToolsMenuItem = "Tools";
        public static string OptionsMenuItem = "Options";
        public static string HelpMenuItem = "Help";
        public static string FileContextMenuItem = "Context_File";
        public static string ToolsContextMenuItem = "Context_Tools";
        public static string OptionsContextMenuItem = "Context_Options";
        public static string ReportsMenuItem = "Reports";
        public static string ReportsContextMenuItem = "Context_Reports";
        public static string DebugMenuItem = "Debug";
        public static string SetupMenuItem = "Setup";
    }
}
