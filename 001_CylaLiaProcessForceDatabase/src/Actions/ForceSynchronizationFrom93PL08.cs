/*
 * Offers a one-off MOR/production order synchronization when @DORBEFEN_CONFIG has U_ProdOrdSync
 * 'Y' and its stored database version converts to exactly 3.751. Before asking, it checks through
 * DI that production order lines expose a U_ItemType user field. If they do not, the
 * DORBEFEN_RestartSAPMessage text is shown and StartAction returns false. Otherwise the user is
 * asked, and on the first button ProductionOrderSynchronizer.Synchronize runs, with its outcome
 * shown in the status bar.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Synchronization;

namespace CylaLia.ProcessForce.Database.Actions
{
    public class ForceSynchronizationFrom93PL08
    {
        /// <summary>
        /// Any exception while getting the production order object or its U_ItemType field yields
        /// false; the field itself is not used.
        /// </summary>
        private bool CheckIfSynchCanBeStarted()
        {
            try
            {
                var ProdOrder = ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
                var row = ProdOrder.Lines.UserFields.Fields.Item("U_ItemType");
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool StartAction()
        {
            double dbVer = 0;
            // The stored version string is converted to a double before the comparison below.
            dbVer = CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.Convert(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer"));
            // The version is compared with == against 3.751, so only a value that converts to
            // exactly that double starts the flow; every other version returns true at the end.
            if (QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_ProdOrdSync") == "Y" && dbVer == 3.751)
            {
                if (!CheckIfSynchCanBeStarted())
                {
                    ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RestartSAPMessage"), 1, "Ok", "", "");
                    return false;
                }

                int result = ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("SynchroInstationQuestion"), 1, Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No"), "");
                // 1 matches the first button, the translated Yes; any other answer falls through
                // and returns true.
                if (result == 1)
                {
                    CylaLia.Core.Exceptions.Result res = ProductionOrderSynchronizer.Synchronize(string.Empty);
                    if (res.Success)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_Mor_WorSynchronizationSucess");
                        return true;
                    }

                    // On failure the Result's messages are registered and true is still returned,
                    // just as on success.
                    StatusBarTools.DisplayMessage("DORBEFEN_Mor_WorSynchronizationFail");
                    res.Register("");
                    return true;
                }
            }

            return true;
        }
    }
}
