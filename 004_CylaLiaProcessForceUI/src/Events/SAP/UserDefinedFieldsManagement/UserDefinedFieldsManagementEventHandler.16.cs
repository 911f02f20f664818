/*
 * After item "1" is clicked on form type "31", builds a Setup from the user-defined field
 * definitions and compares the database version stored in a config table with the version
 * ProcessForce requires. The update runs only when IsUpdateRequired reports that one is needed.
 * Any exception in this sequence is caught and discarded.
 */
using System;
using System.Globalization;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only item "1" triggers the check; other clicks on this form do nothing here.
            if (itemEvent.ItemUID == "1")
                try
                {
                    var setup = new Setup("", UDFInitializer.GetUDFs());
                    setup.GetCurrentDbNumber = () =>
                    {
                        double dbVer = 0;
                        // If the config value is missing or not numeric, TryParse leaves dbVer at
                        // 0. The invariant culture makes "2.5" read as 2.5 under any user locale.
                        double.TryParse(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out dbVer);
                        return dbVer;
                    };
                    setup.GetRequiredDbNumber = () => ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                    if (setup.IsUpdateRequired(true))
                    {
                        // Metadata auto-refresh is off while fields are updated and back on
                        // afterwards, even if Update throws.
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
                catch (Exception) { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to form type "31", the same type named in the EnableEvent
            // attribute.
            return itemEvent.FormTypeEx == "31";
        }
    }
}
