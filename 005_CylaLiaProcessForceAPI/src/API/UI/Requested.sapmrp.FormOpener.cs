// The product's own form opener (see FormOpener.cs), written from its callers in this repo.
// The app engine's plugin screens (e.g. the MRP relation map "DORBEFEN_PPF_MAP") are web pages of
// the app engine server whose address the general settings hold (@DORBEFEN_CONFIG, U_AEAddress);
// the callers pass the page's id and its query values.
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        public static void OpenAppEnginePluginForm(string pluginId, Dictionary<string, string> query)
        {
            string address = (QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_AEAddress", "Code", "1") ?? string.Empty).Trim();
            if (address.Length == 0)
            {
                ConnectionHolder.Application.StatusBar.SetText("The app engine server address is not set in the general settings.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return;
            }
            string url = address.TrimEnd('/') + "/" + Uri.EscapeDataString(pluginId);
            if (query != null && query.Count > 0)
            {
                url += "?" + string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            }
            System.Diagnostics.Process.Start(url);
        }
    }
}
