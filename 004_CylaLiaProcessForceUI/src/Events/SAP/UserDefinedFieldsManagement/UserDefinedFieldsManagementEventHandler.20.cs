/*
 * Runs the UDF setup update after item "1" is clicked on form type "31". It builds a Setup from
 * the UDF definitions and gives it two delegates: one reads the current database version from the
 * "@DORBEFEN_CONFIG" table and the other returns the version required by the settings. When Setup
 * reports that an update is needed, it runs the update with metadata auto refresh switched off.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.Messages;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Data.Dao;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.FormDefinitions;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using System;
using System.Globalization;
using System.Linq;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a click on item "1" starts the version check; clicks on other items do
                // nothing here.
                if (itemEvent.ItemUID == "1")
                {
                    // Any exception raised while building or running the setup is caught by the
                    // empty catch below, so the click finishes without an error reaching the
                    // caller.
                    try
                    {
                        // Setup gets the UDF list, and the two delegates assigned next supply the
                        // numbers it works from.
                        var setup = new Setup("", UDFInitializer.GetUDFs());
                        setup.GetCurrentDbNumber = () =>
                        {
                            var currentDbNumber = (double)0;
                            // The "U_DbVer" text is parsed with the invariant culture, so "2.5"
                            // reads as 2.5 in every user locale; if the text is empty or not a
                            // number, TryParse fails and the value stays 0.
                            double.TryParse(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out currentDbNumber);
                            return currentDbNumber;
                        };
                        setup.GetRequiredDbNumber = () => { return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion; };

                        if (setup.IsUpdateRequired(true))
                        {
                            // Metadata auto refresh stays off while fields change and is turned
                            // back on even when Update throws.
                            CylaLia.Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = false;
                            try
                            {
                                setup.Update();
                            }
                            finally
                            {
                                CylaLia.Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = true;
                            }
                        }
                    }
                    catch
                    {
                    }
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
                bool BubbleEvent = true;
                // BubbleEvent is always true, so the result depends only on FormTypeEx being "31".
                return BubbleEvent && itemEvent.FormTypeEx == "31";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
