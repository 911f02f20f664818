/*
 * Before the form loads, sets the captions of the Code and Name columns of matrix item "3" and the
 * form title from translated messages. This applies only to forms whose type equals UdoCode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    class ScrapReasonGroupEventHandler : ApplicationItemEvent
    {

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            // The cast fails if item "3" on the form is not a matrix.
            var matrix = (SAPbouiCOM.Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;

            matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
            matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from every other form type are not passed to this handler.
            return itemEvent.FormTypeEx == UdoCode;
        }
 
    }
}
