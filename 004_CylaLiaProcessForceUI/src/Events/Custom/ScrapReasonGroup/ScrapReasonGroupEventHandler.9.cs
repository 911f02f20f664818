/*
 * Before the scrap reason group form loads, sets translated captions on the Code and Name columns
 * of the matrix in item "3" and a translated form title. HandleEvent accepts only events whose
 * form type equals UdoCode.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    internal class ScrapReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var matrix = (Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
            matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
            matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");

            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not handled here.
            var shouldProcess = itemEvent.FormTypeEx == UdoCode;
            return shouldProcess;
        }
    }
}
