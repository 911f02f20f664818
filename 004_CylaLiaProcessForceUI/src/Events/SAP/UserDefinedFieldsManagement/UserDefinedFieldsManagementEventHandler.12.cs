/*
 * After a click on item "1" of form type "31", compares the database version stored in the config
 * table with the version the add-in requires, and runs the user-defined-field setup when an update
 * is needed. HandleEvent limits handling to that form type. OnClickAfter builds the setup object
 * from the UDF list, gives it two callbacks for the current and required version numbers, and
 * calls Update only when IsUpdateRequired(true) reports that one is needed.
 */
using CylaLia.Core.SBO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Form.Mediators;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    internal class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        public UserDefinedFieldsManagementEventHandler()
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    // Any exception from the version check or the update is swallowed here, so the
                    // click completes without an error reaching the caller.
                    try
                    {
                        var dbSetup = new CylaLia.Core.DI.Setup.UDO.Setup("",
                            Database.Tools.UDFInitializer.GetUDFs());
                        // Reads U_DbVer from @DORBEFEN_CONFIG as text and parses it with the
                        // invariant culture, so "2.5" reads as 2.5 whatever the user's locale is;
                        // text that fails to parse leaves dbVer at 0.
                        dbSetup.GetCurrentDbNumber = () =>
                        {
                            double dbVer = 0d;
                            double.TryParse((string) CylaLia.Core.DI.Database.QueryManager
                                    .ExecuteSimpleQuery<string>(string.Empty,
                                        "@DORBEFEN_CONFIG",
                                        "U_DbVer"), System.Globalization.NumberStyles.Any
                                    ,System.Globalization.CultureInfo.InvariantCulture,
                                    out dbVer);
                            return dbVer;
                        };
                        dbSetup.GetRequiredDbNumber = () => CylaLia.ProcessForce.API.ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                        if (dbSetup.IsUpdateRequired(true))
                        {
                            // Metadata auto refresh is switched off only for the duration of
                            // Update and turned back on once Update returns.
                            CylaLia.Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = false;
                            dbSetup.Update();
                            CylaLia.Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = true;
                        }
                    }
                    catch { }
                }
                   
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool retVal = itemEvent.FormTypeEx=="31";
            return retVal;
        }
    }
}
