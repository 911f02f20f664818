/*
 * Checks for and applies pending user-defined field updates when item "1" is clicked on forms of
 * type "31". A Setup object is built from the UDF list and given two callbacks: one reads the
 * stored database version from the U_DbVer column of "@DORBEFEN_CONFIG", and the other returns the
 * required version from the version settings. The update runs only when Setup reports it is
 * required. Metadata auto-refresh is turned off while the update runs.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    using System.Globalization;
    using Core.Connection;
    using Core.DI.Database;
    using Core.DI.Setup.UDO;
    using Core.UI.Attributes;
    using Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;
    using ProcessForce.Database.Tools;
    using ProcessForce.API;

    [EnableEvent("31")]
    [LogException]
    internal class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        [LogException]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only clicks on item "1" run the check; clicks on any other item of the form do
                // nothing.
                if (itemEvent.ItemUID == "1")
                {
                    try
                    {
                        var data = new Setup(string.Empty, UDFInitializer.GetUDFs());
                        data.GetCurrentDbNumber = () =>
                        {
                            var numberString = QueryManager.ExecuteSimpleQuery<string>(
                                string.Empty,
                                "@DORBEFEN_CONFIG",
                                "U_DbVer");
                            // If the stored value is missing or not a number, TryParse leaves
                            // result at 0.0. The current version then reads as 0.
                            double result = 0.0;
                            // With the invariant culture, "2.5" parses as 2.5 whatever the
                            // machine's locale is.
                            double.TryParse(numberString, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
                            return result;
                        };
                        data.GetRequiredDbNumber = () =>
                        {
                            return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                        };
                        if (data.IsUpdateRequired(true))
                        {
                            // Auto-refresh is off while fields change and is turned back on
                            // whether or not the update succeeds.
                            ConnectionHolder.Application.MetadataAutoRefresh = false;
                            try
                            {
                                data.Update();
                            }
                            finally
                            {
                                ConnectionHolder.Application.MetadataAutoRefresh = true;
                            }
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        [LogException]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The string "31" here matches the form type in the EnableEvent attribute, so the
                // click handler sees only that form.
                return itemEvent.FormTypeEx == "31";
            }
            catch
            {
                throw;
            }
        }
    }
}
