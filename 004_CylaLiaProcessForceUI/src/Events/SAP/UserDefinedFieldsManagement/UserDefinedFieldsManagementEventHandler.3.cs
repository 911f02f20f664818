/*
 * After a click on item "1" of a form whose FormTypeEx is "31", builds a Setup over the UDF
 * definitions and compares the database version stored in the U_DbVer column of @DORBEFEN_CONFIG
 * with the version required by ProcessForceVersionSettings. When Setup reports an update is
 * needed, it runs the update with metadata auto refresh switched off. Any exception from building,
 * checking or updating is shown as a short error on the status bar and does not propagate.
 * HandleEvent limits all of this to FormTypeEx "31".
 */
using CylaLia.Core;
using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Globalization;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {


        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                if (itemEvent.ItemUID == "1")
                {

                    // Failures in the version check or update are shown to the user on the
                    // status bar.
                    try
                    {
                        Setup setup = new Setup("", UDFInitializer.GetUDFs());
                        setup.GetCurrentDbNumber = () =>
                            {
                                double number = 0;
                                // If the stored value is missing or does not parse, TryParse
                                // leaves number at 0, so the database counts as version 0.
                                // InvariantCulture makes "3.2" read as 3.2 whatever the user's
                                // locale.
                                double.TryParse(CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>( string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out number);
                                return number;
                            };
                        // The required version comes from static settings, not from the database.
                        setup.GetRequiredDbNumber = () => { return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion; };
                        // Update runs only when this check returns true; otherwise the click does
                        // nothing further.
                        if (setup.IsUpdateRequired(true))
                        {
                            // Metadata auto refresh is switched off during the field update and
                            // back on after, even if Update throws.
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
                    catch (System.Exception ex)
                    {
                        // Only the message text is shown; the stack trace is dropped here.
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
                // An exact string comparison, so every other form type is ignored by this handler.
                return itemEvent.FormTypeEx == "31";
            }
            catch
            {
                throw;
            }
        }
    }
}
