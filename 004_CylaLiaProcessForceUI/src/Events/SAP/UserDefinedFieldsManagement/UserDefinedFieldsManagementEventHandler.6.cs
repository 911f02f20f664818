/*
 * Runs the user-defined-field setup update when item "1" is clicked on form type "31", but only if
 * the stored database version and the required version call for it. HandleEvent limits the handler
 * to that form type. OnClickAfter builds a setup object from UDFInitializer's field list and gives
 * it two delegates: one reads the current version from the database, the other returns the
 * required version. It calls Update only when IsUpdateRequired(true) returns true.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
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
                    // Any exception from building the setup, reading the versions or running the
                    // update is caught by the empty catch below and goes no further.
                    try
                    {
                        CylaLia.Core.DI.Setup.UDO.Setup s = new CylaLia.Core.DI.Setup.UDO.Setup(string.Empty, UDFInitializer.GetUDFs());
                        // The query for the stored version runs only when the setup object invokes
                        // this delegate, not at assignment.
                        s.GetCurrentDbNumber = () =>
                        {
                            double v = 0.0;
                            // TryParse leaves v at 0 when the stored text is null or not a number,
                            // so an unset version reads as 0. Invariant culture makes "2.5" parse
                            // as 2.5 whatever the machine's locale is.
                            double.TryParse(CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out v);
                            return v;
                        };
                        s.GetRequiredDbNumber = () => { return CylaLia.ProcessForce.API.ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion; };
                        if (s.IsUpdateRequired(true))
                        {
                            // Metadata auto-refresh is off only while Update runs; it is
                            // switched back on even if Update throws.
                            CylaLia.Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = false;
                            try
                            {
                                s.Update();
                            }
                            finally
                            {
                                CylaLia.Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = true;
                            }
                        }
                    }
                    catch { }
                }

            }
            catch (Exception exc)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This compares the string FormTypeEx against the same "31" that EnableEvent
                // names.
                return itemEvent.FormTypeEx == "31";
            }
            catch (Exception exc)
            {
                throw;
            }
        }

       
    }
}
