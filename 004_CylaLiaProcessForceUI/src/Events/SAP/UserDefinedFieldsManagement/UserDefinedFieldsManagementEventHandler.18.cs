/*
 * After item "1" is clicked on form type "31", this handler compares the database version stored
 * in the configuration table with the version the add-in requires, and runs the user-defined field
 * setup when an update is needed. HandleEvent limits the handler to that form type. OnClickAfter
 * builds a Setup from the UDF list and gives it two callbacks: one supplies the current version
 * number and one supplies the required version number. It then calls IsUpdateRequired and, only if
 * that returns true, Update.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.Tools;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [CylaLia.Core.UI.Attributes.EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public UserDefinedFieldsManagementEventHandler()
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only item "1" starts the version check, so clicks on any other item of the form
                // do nothing here.
                if (itemEvent.ItemUID == "1")
                {
                    try
                    {
                        Core.DI.Setup.UDO.Setup setup = new CylaLia.Core.DI.Setup.UDO.Setup("", UDFInitializer.GetUDFs());
                        setup.GetCurrentDbNumber = () =>
                        {
                            double currentDbNumber = 0;
                            // The parse uses the invariant culture, so a stored value such as
                            // "3.5" reads as 3.5 whatever the client's locale. If the query result
                            // cannot be parsed, currentDbNumber stays 0.
                            double.TryParse(CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out currentDbNumber);
                            return currentDbNumber;
                        };
                        setup.GetRequiredDbNumber = () =>
                        {
                            return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                        };
                        if (setup.IsUpdateRequired(true))
                        {
                            // Metadata auto refresh is switched off during the field update and on
                            // again afterwards, even if Update throws.
                            Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = false;
                            try
                            {
                                setup.Update();
                            }
                            finally
                            {
                                Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = true;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only when the string FormTypeEx is exactly "31".
                return itemEvent.FormTypeEx == "31";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
