/*
 * When item "1" is clicked on form type "31", this handler checks whether the database needs an
 * update to this add-in's user-defined fields and applies it if so. A Setup object is built from
 * the field definitions and given two delegates. One reads the current version number from the
 * configuration table and the other returns the version this add-in requires. IsUpdateRequired
 * uses both to decide whether Update runs. Any error while building or running the setup is shown
 * as a short error on the status bar and is not rethrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.Connection;
using System;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.API;
using System.Globalization;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    internal class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    try
                    {
                        Setup setup = new Setup("", UDFInitializer.GetUDFs());
                        setup.GetCurrentDbNumber = () =>
                        {
                            double db = 0;
                            // If the stored value is missing or not a number, TryParse leaves db
                            // at 0, so such a database counts as version 0. Invariant culture
                            // makes a value like "2.5" parse the same on every client locale.
                            double.TryParse(QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out db);
                            return db;
                        };
                        setup.GetRequiredDbNumber = () =>
                        {
                            return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                        };
                        if (setup.IsUpdateRequired(true))
                        {
                            // Automatic metadata refresh is off while fields are updated. It is
                            // turned back on even if Update fails.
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
                        // Errors are reported to the user and handled here, so a failed update
                        // does not end the click handling.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This returns true only for form type "31", which matches the EnableEvent
                // registration above.
                return (itemEvent.FormTypeEx == "31");
            }
            catch
            {
                throw;
            }
        }
    }
}
