/*
 * Before the scrap reason group table form loads, the handler sets translated captions on the Code
 * and Name columns of matrix item "3" and a translated form title.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Events;
    
    internal class ScrapReasonGroupEventHandler : ApplicationItemEvent
    {

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Matrix mtx = itemEvent.CurrentForm.Items.Item("3").Specific;

            mtx.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
            mtx.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms whose FormTypeEx equals UdoCode are handled.
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}
