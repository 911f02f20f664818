/*
 * Checks whether the add-on's database objects need an update after button "1" is clicked on form
 * type "31", and runs the update if so. The current version is read from U_DbVer in
 * @DORBEFEN_CONFIG. The required version comes from ProcessForceVersionSettings. Setup compares
 * the two through the delegates set here, so both must be assigned before IsUpdateRequired is
 * called.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Forms.UDFs;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.CustomEvents;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Initializers;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Database.Tools;
using System.Globalization;
using System.Linq;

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
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    var setup = new Setup("", UDFInitializer.GetUDFs());
                    // The stored version is parsed with the invariant culture, so "2.5" reads the
                    // same under any regional setting. An empty or unparsable value yields 0.
                    setup.GetCurrentDbNumber = () => { double result = 0; double.TryParse(CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out result); return result; };
                    setup.GetRequiredDbNumber = () => { return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion; };

                    if (setup.IsUpdateRequired(true))
                    {
                        // Metadata auto-refresh is off during the update and is switched back on
                        // whether or not Update succeeds.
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
                catch
                {
                }
            }
        }

        /// <summary>
        /// Limits this handler to the user-defined fields form, type "31".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx == "31")
                return true;

            return false;
        }
    }
}
