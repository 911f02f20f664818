 /*
  * Runs the user-defined field database upgrade when the OK button on the form with type "31" is
  * clicked. HandleEvent limits handling to that form type. OnClickAfter compares the version
  * stored in the configuration table with the version the add-on requires. When
  * Setup.IsUpdateRequired reports a difference, it runs Setup.Update. Any exception from the check
  * or the upgrade is shown in a message box instead of propagating.
  */
 using CylaLia.Core.Common;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using System.Globalization;
using System.Linq;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Common;
using PostSharp.Patterns.Diagnostics.RecordBuilders;
using PostSharp.Extensibility;


namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {

        [LogAdvice("debug", message:"{FormUID} - {itemEvent}", scope:LoggingScope.ExecutionTime)]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the item with UID "1" starts the check; clicks on any other item of the form do
            // nothing here.
            if (itemEvent.ItemUID == "1") //OK
            {
                try
                {
                    var ss = new Setup(string.Empty, UDFInitializer.GetUDFs());
                    // The current version is read from the U_DbVer column of @DORBEFEN_CONFIG as a
                    // string and parsed with the invariant culture, so "3.5" means 3.5 whatever
                    // the user's locale is.
                    ss.GetCurrentDbNumber = () =>
                    {
                        double result = 0;
                        // If the value is missing or not numeric, TryParse fails and result stays
                        // 0, so the database is treated as version 0.
                        double.TryParse(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out result);
                        return result;
                    };
                    ss.GetRequiredDbNumber = () => { return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion; };
                    if (ss.IsUpdateRequired(createLog: true))
                    {
                        // Metadata auto refresh is off during the upgrade and back on afterwards,
                        // also when Update throws; the error is then shown to the user.
                        CylaLia.Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = false;
                        try
                        {
                            ss.Update();
                        }
                        finally
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = true;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Only the exception message reaches the user, and handling of the click ends
                    // here.
                    CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(ex.Message);
                }
            }
        }

        [LogAdvice("debug", message:"{itemEvent}", scope:LoggingScope.ExecutionTime | LoggingScope.ReturnValue)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "31");
        }
    }
}
