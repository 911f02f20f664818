/*
 * Checks, after item "1" is clicked on form type "31", whether the database version stored in the
 * configuration table is behind the version the add-in requires, and runs the user-defined-field
 * setup update if so. HandleEvent limits the handler to that form type. OnClickAfter builds a
 * Setup from UDFInitializer's field list, gives it two callbacks (one for the current version, one
 * for the required version) and asks it whether an update is needed. Any failure in the check or
 * the update is swallowed, so the click still completes.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Globalization;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.ProcessForce.Database.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    internal class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        [LoggingParameters(LogParametersMode.Manual, "FormUID", nameof(itemEvent))]
        public override void OnClickAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    // Errors from the query, the version check or Update end in the empty catch
                    // below and are not rethrown, so a failed update leaves the configuration as
                    // it was without notifying the user.
                    try
                    {
                        // update configuration with user defined fields
                        var setup = new Setup("", UDFInitializer.GetUDFs());
                        setup.GetCurrentDbNumber = () =>
                        {
                            // If U_DbVer is empty or not numeric, TryParse leaves this at 0, so
                            // the current version reads as 0.
                            double currentDbVersion = 0;
                            // The invariant culture makes a stored value such as "3.5" parse the
                            // same on clients whose decimal separator is a comma.
                            double.TryParse(QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out currentDbVersion);
                            return currentDbVersion;
                        };
                        setup.GetRequiredDbNumber = () => ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                        if (setup.IsUpdateRequired(true))
                        {
                            // Metadata auto refresh is off only during the update; it is switched
                            // back on even if Update throws.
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
                    catch
                    {
                        // ignored
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LoggingParameters(nameof(itemEvent))]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "31";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
