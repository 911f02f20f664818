// The app engine as the general settings screen uses it: the server address typed there is checked
// for its form (an absolute http or https address) and, with the app engine enabled, for an answer
// from the server before the settings are saved.
using System;
using System.Net;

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
