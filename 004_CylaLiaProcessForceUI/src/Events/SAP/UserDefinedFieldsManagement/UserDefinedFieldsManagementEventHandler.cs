/*
 * After a click on button 1 of form type 31, checks whether the database schema needs an update
 * and runs it if so. The current version comes from a configuration table and the required version
 * from the version settings. Both feed a Setup object built with the user-defined field list. Any
 * exception is shown as a short error in the status bar.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.ProcessForce.API;
using CylaLia.Logger;
using CylaLia.ProcessForce.UI.Events.Custom.UserDefinedFieldsManagement;
using CylaLia.ProcessForce.API.Executors.Impl;
using CylaLia.ProcessForce.Database.Tools;
using System.Linq;
using System.Globalization;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Database.Utility;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {


        public UserDefinedFieldsManagementEventHandler() : base()
        {

        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only item 1 triggers the check; other clicks on this form do nothing.
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    var setup = new Setup("", UDFInitializer.GetUDFs());
                    setup.GetCurrentDbNumber = () => { 
                    double result = 0;
                    // Parsing uses the invariant culture, so "2.5" reads the same under any
                    // regional decimal separator. An empty or non-numeric value leaves result at
                    // 0.
                    double.TryParse(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out result);
                    return result;
                    
                    };
                    setup.GetRequiredDbNumber = () => ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                    if (setup.IsUpdateRequired(true))
                    {
                        // Metadata auto-refresh is switched off during the update and back on
                        // afterwards, also when Update throws.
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
                catch (Exception ex)
                {
                    // Errors from the query, the check or the update are not rethrown; the user
                    // sees only the message text.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to events from form type 31.
            return itemEvent.FormTypeEx == "31";
        }

    }
}
