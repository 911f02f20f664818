/*
 * When item "1" is clicked on a form of type 31, compares the database version stored in
 * @DORBEFEN_CONFIG with the version the add-on requires. If the setup reports that an update is
 * needed, it applies the user-defined field definitions from UDFInitializer. Errors are shown in a
 * message box rather than thrown.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement {
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.Database.Tools;

    [EnableEvent("31")]
    internal class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent {

        public UserDefinedFieldsManagementEventHandler() { }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "1") {
                try {
                    CylaLia.Core.DI.Setup.UDO.Setup setup = new CylaLia.Core.DI.Setup.UDO.Setup("", UDFInitializer.GetUDFs());
                    // Reads U_DbVer as text and parses it with the invariant culture. An empty or
                    // unparsable value leaves res at 0, so "" gives 0.0, while "2.5" gives 2.5.
                    setup.GetCurrentDbNumber = () => {
                        double res = 0.00;
                        double.TryParse(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out res);

                        double currentVersion = res;
                        return currentVersion;
                    };
                    // The required version comes from ProcessForceVersionSettings.
                    setup.GetRequiredDbNumber = () => {
                        double requiredVersion = ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;
                        return requiredVersion;
                    };
                    if (setup.IsUpdateRequired(true)) {
                        // Metadata auto refresh is off during the update and restored after it,
                        // even if Update throws.
                        CylaLia.Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = false;
                        try {
                            setup.Update();
                        }
                        finally {
                            CylaLia.Core.Connection.ConnectionHolder.Application.MetadataAutoRefresh = true;
                        }
                    }

                }
                catch (System.Exception ex) {
                    // Any failure while reading, comparing or updating ends here.
                    CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(ex.Message);
                }
            }

        }
    public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "31";}}
