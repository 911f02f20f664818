/*
 * Before a matching form loads, fills in the column captions of its matrix and the form title from
 * translation keys.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    internal class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "3" is read as a matrix, and its Code and Name columns get their captions from
            // translation keys.
            SAPbouiCOM.Matrix Matrix = itemEvent.CurrentForm.Items.Item("3").Specific;
            Matrix.Columns.Item("Code").TitleObject.Caption =
                Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
            Matrix.Columns.Item("Name").TitleObject.Caption =
                Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title =
                Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Claims the event only when the form type equals UdoCode, so the load handler above
            // runs for no other form.
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}
