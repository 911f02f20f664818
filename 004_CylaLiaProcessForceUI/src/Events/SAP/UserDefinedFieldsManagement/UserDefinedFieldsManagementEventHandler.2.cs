/*
 * Runs the user-defined-field setup after item "1" is clicked on form type "31". A Setup object is
 * built from UDFInitializer's field list and given two delegates: one reads the stored database
 * version from the U_DbVer column of @DORBEFEN_CONFIG, and one returns the version ProcessForce
 * requires. When IsUpdateRequired(true) reports true, Update runs with metadata auto-refresh
 * turned off. Any failure inside the setup block is swallowed, so the click completes without an
 * error.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database.Tools;
using System;
using System.Globalization;
using System.Linq;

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
                    try
                    {
                        CylaLia.Core.DI.Setup.UDO.Setup setup = new CylaLia.Core.DI.Setup.UDO.Setup("", UDFInitializer.GetUDFs());
                        setup.GetCurrentDbNumber = delegate ()
                        {
                            double result = 0.0;
                            // TryParse leaves result at 0.0 when the column value is empty or not
                            // a number. The invariant culture means a stored "2.5" reads as 2.5
                            // even on a machine that uses a comma as its decimal separator.
                            double.TryParse(CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out result);
                            return result;
                        }
                        ;
                        setup.GetRequiredDbNumber = (() => global::CylaLia.ProcessForce.API.ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion);

                        if (setup.IsUpdateRequired(true))
                        {
                            // Metadata auto-refresh is switched off while the fields are updated
                            // and switched back on afterwards, even if Update throws.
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
                    catch { }


                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool Result;
            try
            {
                // Only form type "31" is handled, matched as the string FormTypeEx, which is the
                // same value named in EnableEvent.
                Result = itemEvent.FormTypeEx == "31";
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            return Result;
        }
    }
}
