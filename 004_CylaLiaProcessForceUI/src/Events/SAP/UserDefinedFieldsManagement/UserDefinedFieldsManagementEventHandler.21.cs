/*
 * Handles clicks on forms of type 31. After item "1" is clicked, it builds a UDO setup from the
 * UDF list and gives it two version readers: the database version stored in the config table and
 * the version the add-in requires. It then runs the setup update only when the setup reports that
 * one is needed.
 */
using CylaLia.Core.UI.Attributes;
using System;
using System.Globalization;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only clicks on item "1" start the version check; clicks on any other item on the
                // form have no effect.
                if (itemEvent.ItemUID == "1")
                {
                    try
                    {
                        var s = new Core.DI.Setup.UDO.Setup("", Database.Tools.UDFInitializer.GetUDFs());
                        
                        s.GetCurrentDbNumber = new Func<double>(() =>
                        {
                            double value = 0;
                            // If U_DbVer is empty, null or not a number, TryParse leaves value at
                            // 0, so the current version reads as 0. Invariant culture makes "2.5"
                            // parse the same way on every locale.
                            double.TryParse(Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out value);
                            return value;
                        });

                        s.GetRequiredDbNumber = new Func<double>(() =>
                        {
                            return API.ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                        });

                        if (s.IsUpdateRequired(true))
                        {
                            // Auto refresh is switched off while fields are added, then on again;
                            // if Update throws, the flag is still switched back on.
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
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Claims only events whose extended form type is the string "31", which matches the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            var result = itemEvent.FormTypeEx == "31";
            return result;
        }
    }
}
