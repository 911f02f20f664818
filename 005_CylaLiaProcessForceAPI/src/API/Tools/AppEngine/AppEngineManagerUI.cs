// The app engine as the add-on's start and its global event handler use it: its state as the
// general settings hold it (@DORBEFEN_CONFIG, U_EnableAE, default "N"), and its menu entries.

using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using System;
using System.Net;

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

// The app engine's form opening mode as the maintainable item's context menu asks for it: the general
// settings' U_AEFormOpnMode (default F).
namespace CylaLia.ProcessForce.API.Tools.AppEngine
{
    public static partial class AppEngineManagerUI
    {
        public static AEFormOpeningMode GetAEFormOpeningMode()
        {
            string mode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_AEFormOpnMode", "Code", "1");
            return (AEFormOpeningMode)(FieldValueConverter.ToFieldType(mode, typeof(AEFormOpeningMode)) ?? AEFormOpeningMode.SAPForm);
        }
    }
}

namespace CylaLia.ProcessForce.API.Tools.AppEngine
{
    public static partial class AppEngineManagerUI
    {
        /// <summary>Whether the menu entry opens an app engine form. The add-on's menu file holds no app engine entry
        /// (see SetAEMenu), so none does.</summary>
        public static bool IsAEForm(string menuUid)
        {
            return false;
        }

        public static void OpenForm(string menuUid)
        {
            throw new NotSupportedException("The app engine's forms are in no file of the repository.");
        }
    }
}

// The app engine as the general settings screen uses it: the server address typed there is checked
// for its form (an absolute http or https address) and, with the app engine enabled, for an answer
// from the server before the settings are saved.
namespace CylaLia.ProcessForce.API.Tools.AppEngine
{
    public static partial class AppEngineManagerUI
    {
        public static bool ValidateServiceAddress(string address)
        {
            Uri uri;
            return Uri.TryCreate(address, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>True when the server at the address answers (with any HTTP status).</summary>
        public static bool CheckConnection(string address)
        {
            try
            {
                var request = WebRequest.Create(address);
                request.Timeout = 10000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    ex.Response.Dispose();
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Run after the general settings are saved. The app engine's state (enabled, address,
        /// form opening mode) is read from the settings whenever it is asked for, so there is nothing
        /// held here to load again.</summary>
        public static void Initialize(bool refresh)
        {
        }
    }
}
