/*
 * Checks the database version stored in the configuration table against the version this add-in
 * requires when item "1" is clicked on form type "31". If the setup reports that an update is
 * needed, it updates the user-defined fields. HandleEvent accepts only events whose FormTypeEx is
 * "31". The version delegates are assigned before IsUpdateRequired is called, and metadata auto
 * refresh is switched off only while Update runs.
 */
using System.Windows.Forms;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagment;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.Menu;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    [EnableEvent("31")]
	[TraceAspect(MethodLogOptions = TraceAspect.Extreeme)]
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
                    try
                    {
						// The setup receives the field definitions from UDFInitializer, and the
						// version delegates below are attached before any check runs.
						var setup = new CylaLia.Core.DI.Setup.UDO.Setup("", CylaLia.ProcessForce.Database.Tools.UDFInitializer.GetUDFs());
                        setup.GetCurrentDbNumber = () =>
                        {
                            // If U_DbVer is empty or not numeric, TryParse leaves result at 0, so
                            // the current version is treated as 0.
                            double result = 0;
                            // The invariant culture means a stored "2.5" parses as 2.5 whatever
                            // the machine's regional settings are.
                            double.TryParse(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"),
                                System.Globalization.NumberStyles.Any,
                                System.Globalization.CultureInfo.InvariantCulture, out result);
                            return result;
                        };

                        setup.GetRequiredDbNumber = () =>
                        {
                            // The target version comes from the add-in's own version settings, not
                            // from the database.
                            return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                        };

                        if (setup.IsUpdateRequired(true))
                        {
                            // Auto refresh is off during the update and is turned back on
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
                        throw;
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
                // The string FormTypeEx is compared with the same "31" value named in the
                // EnableEvent attribute.
                return (itemEvent.FormTypeEx == "31");
            }
            catch
            {
                throw;
            }
        }
    }
}
