/*
 * When item "1" is clicked on form type "31", compares the database version stored in the
 * "@DORBEFEN_CONFIG" table with the version the settings require, and runs the field update when
 * the check reports one is needed. Any exception raised while building, checking or running the
 * update is caught and discarded, so the click always completes.
 */
using System.Globalization;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.SAP;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    internal class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    Setup setup = new Setup(string.Empty, UDFInitializer.GetUDFs());
                    // The stored value is parsed with the invariant culture, so "2.5" reads as 2.5
                    // on any machine; if it cannot be parsed, the current version is treated as 0.
                    setup.GetCurrentDbNumber = () => { double d = 0; double.TryParse(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out d); return d; };
                    setup.GetRequiredDbNumber = () => ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;

                    if (setup.IsUpdateRequired(true))
                    {
                        // Automatic metadata refresh is paused while fields are updated and is
                        // switched back on afterwards, even if Update throws.
                        ConnectionHolder.Application.MetadataAutoRefresh = false;
                        try
                        {
                            setup.Update();
                        }
                        finally
                        {
                            ConnectionHolder.Application.MetadataAutoRefresh = true;
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Only events whose form type string is "31" reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "31";
    }
}
