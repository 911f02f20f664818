/*
 * After item "1" is clicked on form type 31, this checks whether the stored database version lags
 * the version the add-on requires and, if so, runs the UDF update. A Setup object is built from
 * the UDF definitions and given two delegates: one reads the stored version and one returns the
 * required version. IsUpdateRequired is called only after both delegates are set. Any exception
 * from setup or update is shown as an error in the status bar.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using SAP;
using  CT = CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Controls.FormControls;
using CylaLia.Core.CrystalReports;
using CylaLia.ProcessForce.Native;



namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only clicks on item "1" start the version check; clicks on other items of the form
            // do nothing here.
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    
                    CylaLia.Core.DI.Setup.UDO.Setup s = new CylaLia.Core.DI.Setup.UDO.Setup("", CylaLia.ProcessForce.Database.Tools.UDFInitializer.GetUDFs());
                    s.GetCurrentDbNumber = () =>
                    {
                        double currentDbVersion = 0;
                        // The stored version is read as a string from U_DbVer in @DORBEFEN_CONFIG
                        // and parsed with invariant culture, so "2.5" is 2.5 whatever the user's
                        // locale; an empty or unparsable value leaves currentDbVersion at 0.
                        Double.TryParse(Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out currentDbVersion);

                        return currentDbVersion;
                    };
                    // The required version comes from the add-on's settings, not from the
                    // database.
                    s.GetRequiredDbNumber = () => { return API.ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion; };
                    if (s.IsUpdateRequired(true))
                    {
                        // Metadata auto refresh is switched off for the whole update and restored
                        // afterwards, also when Update throws.
                        Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = false;
                        try
                        {
                            s.Update();
                        }
                        finally
                        {
                            Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = true;
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    // Errors are not rethrown: the click handler returns normally and the message
                    // appears briefly in the status bar.
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Matches on the string FormTypeEx, the same value as in the EnableEvent attribute.
            return (itemEvent.FormTypeEx == "31");
        }
    }
}
