// The app engine as the add-on's start and its global event handler use it: its state as the
// general settings hold it (@DORBEFEN_CONFIG, U_EnableAE, default "N"), and its menu entries.
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools.AppEngine
{
    public static partial class AppEngineManagerUI
    {
        public static bool IsAEEnabled()
        {
            return QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_EnableAE", "Code", "1") == "Y";
        }

        /// <summary>Sets the app engine's menu entries after the add-on's menus are built again. The add-on's
        /// menu file holds none of them, so there is nothing to set yet.</summary>
        public static void SetAEMenu()
        {
        }
    }
}
