/*
 * Checks, after form type "31" reports a click on item "1", whether the database version falls
 * behind the version this add-in requires, and if so runs the user-defined field setup. The
 * updater gets both version numbers from delegates, and these must be assigned before
 * IsUpdateRequired is called. Metadata auto-refresh is switched off only while Update runs.
 */
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Globalization;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        public UserDefinedFieldsManagementEventHandler() { }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    // Any exception from building, checking or running the update is caught by the
                    // empty handler below, so this click handler does not pass it on.
                    try
                    {

                        CylaLia.Core.DI.Setup.UDO.Setup Updater = new Core.DI.Setup.UDO.Setup("", CylaLia.ProcessForce.Database.Tools.UDFInitializer.GetUDFs());
                        Updater.GetCurrentDbNumber = delegate ()
                        {
                            Double ret = 0;
                            // The stored version is read as text and parsed with the invariant
                            // culture, so "2.5" gives 2.5 under any regional setting. An empty or
                            // unparseable value leaves ret at 0.
                            Double.TryParse(QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out ret);
                            return ret;
                        };

                        Updater.GetRequiredDbNumber = delegate ()
                        {
                            return CylaLia.ProcessForce.API.ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                        };

                        // Update runs only when this returns true; otherwise the click changes
                        // nothing.
                        if (Updater.IsUpdateRequired(true))
                        {
                            // Metadata refresh is switched off only for the duration of Update; the
                            // finally block restores it even if Update throws.
                            Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = false;
                            try
                            {
                                Updater.Update();
                            }
                            finally
                            {
                                Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = true;
                            }
                        }
                    }
                    catch { }
                }
            }
            catch (Exception)
            {
                throw;
            }


        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Events are filtered by the string form type, which matches the "31" in the
                // EnableEvent attribute.
                return (itemEvent.FormTypeEx == "31");
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
