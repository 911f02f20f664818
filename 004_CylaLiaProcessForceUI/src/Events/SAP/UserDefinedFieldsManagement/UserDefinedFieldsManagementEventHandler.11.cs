namespace CylaLia.ProcessForce.UI.Events.SAP.UserDefinedFieldsManagement
{
    using CylaLia.Core.Application;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Setup.UDO;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.Interfaces;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.Database.Tools;
    using System.Globalization;

    [EnableEvent("31")]
    internal class UserDefinedFieldsManagementEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserDefinedFieldsManagementEventHandler"/> class.
        /// </summary>
        public UserDefinedFieldsManagementEventHandler()
        {
        }

        /// <summary>
        /// This function handles click after event
        /// </summary>
        /// <param name="FormUID"> UID of the form </param>
        /// <param name="itemEvent"> Ref to the event </param>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only item "1", the confirm button, triggers the database version check.
            if (itemEvent.ItemUID == "1")
            {
                // A failure in the version check or upgrade is shown on the status bar.
                try
                {
                    Setup setup = new Setup(string.Empty, UDFInitializer.GetUDFs());
                    setup.GetCurrentDbNumber = () =>
                    {
                        double currentDbNumber = 0;
                        // Unparsable or empty version text leaves the current number at 0, so any
                        // required version above 0 forces an upgrade.
                        double.TryParse(CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"), NumberStyles.Any, CultureInfo.InvariantCulture, out currentDbNumber);
                        return currentDbNumber;
                    };
                    setup.GetRequiredDbNumber = () => ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion;

                    // Update runs only when the stored database version does not satisfy the
                    // version this add-on requires.
                    if (setup.IsUpdateRequired(true))
                    {
                        // Metadata auto-refresh is switched off only for the duration of the
                        // update; it is switched back on even if Update throws.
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
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
        }

        /// <summary>
        /// This function handles if the event should be handled
        /// </summary>
        /// <param name="itemEvent"> Ref to the event </param>
        /// <returns> True if event should be handled </returns>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "31";
        }
    }
}
