/*
 * Translates the column captions and title of the scrap reason group form before it loads; events
 * are handled only for forms whose type equals UdoCode.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Translations;
    class ScrapReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "3" is taken as the form's matrix, whose Code and Name columns get translated
            // captions.
            SAPbouiCOM.Matrix matrix = itemEvent.CurrentForm.Items.Item("3").Specific;

            matrix.Columns.Item("Code").TitleObject.Caption =
                Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
            matrix.Columns.Item("Name").TitleObject.Caption =
                Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == this.UdoCode;

        }

    }

}
