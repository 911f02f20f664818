/*
 * After item "1" is clicked on a form whose FormTypeEx is "31", this handler checks whether the
 * database schema is behind the required version and updates it if so. A Setup object receives the
 * UDF definitions and two version callbacks. The current version is read from the config table and
 * the required version comes from the ProcessForce settings. Metadata auto-refresh is turned off
 * while the update runs. Update errors are shown in a message box and are not rethrown.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Activity;
using CylaLia.ProcessForce.Database.Tools;
using System;
using System.Globalization;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [CylaLia.Core.UI.Attributes.EnableEvent("31")]
    internal class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {

        #region OnAfterEvents

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                    try
                    {
                        // Both version callbacks must be assigned before IsUpdateRequired is
                        // called, because that check compares the values they return.
                        var setup = new Setup("", UDFInitializer.GetUDFs());
                        setup.GetCurrentDbNumber = () =>
                        {
                            var currentDbNumber = 0.0;
                            // If the query result doesn't parse, TryParse sets currentDbNumber to
                            // 0, so a missing or non-numeric U_DbVer is treated as version 0.
                            // InvariantCulture makes "2.5" read as 2.5 whatever the user's locale.
                            double.TryParse(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out currentDbNumber);
                            return currentDbNumber;
                        };
                        setup.GetRequiredDbNumber = () => { return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion; };
                        if (setup.IsUpdateRequired(true))
                        {
                            // The finally block turns auto-refresh back on even if Update throws.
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
                    catch (Exception ex) { ConnectionHolder.Application.MessageBox("Database update failed: " + ex.Message); }
            }
            catch (Exception e)
            {

                throw;
            }

        }


        #endregion

        #region HandleEvents

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only the string FormTypeEx "31" decides whether this handler takes the event.
            var result = itemEvent.FormTypeEx == "31";
            try
            {
            }
            catch (System.Exception e)
            {
                throw;
            }
            return result;


        }

        #endregion
    }
}
