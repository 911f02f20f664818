/*
 * Runs a database update of user-defined fields after item "1" is clicked on form type "31", but
 * only when the stored database version is behind the required one. Two delegates on the setup
 * object supply the stored and the required version before IsUpdateRequired is called, and any
 * exception is shown in a message box.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.SAP.Common;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.FormXMLs.Core.Common;
using CylaLia.ProcessForce.UI.FormXMLs.Core.Common.Enum;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    internal class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(String FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    // The setup is built from the UDF list returned by UDFInitializer, and its two
                    // delegates are assigned before IsUpdateRequired runs.
                    var setup = new CylaLia.Core.DI.Setup.UDO.Setup("", UDFInitializer.GetUDFs());

                    setup.GetCurrentDbNumber = delegate ()
                    {
                        double dblDbNumber = 0.0;
                        // Reads U_DbVer from @DORBEFEN_CONFIG as text and parses it with the
                        // invariant culture, so "2.5" gives 2.5 on any locale. A missing or
                        // non-numeric value leaves 0.0, which is then returned.
                        double.TryParse(CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", 
                            "U_DbVer"), System.Globalization.
                            NumberStyles.Any,System.Globalization.CultureInfo.InvariantCulture, out dblDbNumber);
                        return dblDbNumber;
                    };

                    setup.GetRequiredDbNumber = delegate ()
                    {
                        // The required version comes from static settings, not from the database.
                        return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                    };

                    // Metadata auto refresh is turned off only around the update and restored
                    // after it, whether or not Update succeeds.
                    if (setup.IsUpdateRequired(true))
                    {
                        //wyłaczenie auto refresh metadanych
                        Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = false;
                        try
                        {
                            setup.Update();
                        }
                        finally
                        {
                            //wlaczenie auto refresh metadanych
                            Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is shown and the exception is not rethrown, so the click
                    // handler returns normally either way.
                    Core.Connection.ConnectionHolder.Application.MessageBox(ex.Message);
                }
            }
        }
        public UserDefinedFieldsManagementEventHandler()
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Handles only forms whose FormTypeEx string is "31", the same type named in the
            // EnableEvent attribute.
            var result = itemEvent.FormTypeEx == "31";
            
            return result;
        }
    }
}
