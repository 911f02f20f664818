/*
 * On a click of item "1" on form type "31", builds a UDO setup from the UDF definitions and
 * compares the database version stored in the "U_DbVer" field of "@DORBEFEN_CONFIG" with the
 * version ProcessForce requires. When an update is needed, metadata auto-refresh is switched off
 * while it runs and switched back on afterwards. Any exception from the check or the update is
 * caught and dropped, so the click always completes.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.Tools;
using PostSharp.Patterns.Diagnostics;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
    class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        public UserDefinedFieldsManagementEventHandler()
        { }

        #region Overriding
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a click on item "1" runs the version check; clicks on any other item do nothing
            // here.
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    var setup = new CylaLia.Core.DI.Setup.UDO.Setup( "",UDFInitializer.GetUDFs());
                    setup.GetCurrentDbNumber = () =>
                    {
                        // If the stored value is missing or not a number, TryParse leaves dbNumber
                        // at 0. The current version then counts as 0.
                        double dbNumber = 0;
                        // The invariant culture makes a stored "2.5" parse as 2.5 on every
                        // machine, even where the locale uses a comma as the decimal separator.
                        double.TryParse(QueryManager.
                            ExecuteSimpleQuery<string>(String.Empty,
                              "@DORBEFEN_CONFIG", "U_DbVer"),
                              NumberStyles.Any, CultureInfo.InvariantCulture, out dbNumber);
                        return dbNumber;
                    };
                    setup.GetRequiredDbNumber = () => { return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion; };
                    if (setup.IsUpdateRequired(true))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = false;
                        // The finally block turns auto-refresh back on even when Update throws.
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

        /// <summary>
        /// The "31" check matches the EnableEvent attribute on the class.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "31");
        }
        #endregion
    }
}
