/*
 * When item "1" is clicked on form type "31", compares the database version stored in the
 * configuration table with the version the add-on requires and, if an update is needed, updates
 * the user-defined fields listed by UDFInitializer. Setup receives both versions as delegates, so
 * they are read only when IsUpdateRequired asks for them. Any exception while building or running
 * the update is caught and dropped, so it does not reach the caller.
 */
using System.Globalization;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Database.Tools;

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
                        Setup updater = new Setup("", UDFInitializer.GetUDFs())
                        {
                            GetCurrentDbNumber = () =>
                            {
                                double dbVer = 0;
                                // A value that does not parse leaves dbVer at 0. The invariant
                                // culture means "2.5" reads as 2.5 on any regional setting.
                                double.TryParse(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out dbVer);
                                return dbVer;
                            },
                            GetRequiredDbNumber = () => ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion
                        };
                        if (updater.IsUpdateRequired(true))
                        {
                            // Metadata auto-refresh is off only while fields are updated and is
                            // switched back on afterwards, also when Update throws.
                            ConnectionHolder.Application.MetadataAutoRefresh = false;
                            try
                            {
                                updater.Update();
                            }
                            finally
                            {
                                ConnectionHolder.Application.MetadataAutoRefresh = true;
                            }
                        }
                    }
                    catch
                    {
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
                // Limits this handler to form type "31", the same type named in EnableEvent.
                return (itemEvent.FormTypeEx == "31");
            }
            catch
            {
                throw;
            }
        }
    }
}
