/*
 * Before the scrap reason group form loads, this sets translated captions on the Code and Name
 * columns of its matrix and on the form title. It handles only events whose form type equals
 * UdoCode.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    internal class ScrapReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The captions are set in the before-load event, so the form shows the translated
            // headers when it opens.
            Matrix docMtx = itemEvent.CurrentForm.Items.Item("3").Specific;
            docMtx.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
            docMtx.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var result = itemEvent.FormTypeEx == UdoCode;

            return result;
        }
    }
}
