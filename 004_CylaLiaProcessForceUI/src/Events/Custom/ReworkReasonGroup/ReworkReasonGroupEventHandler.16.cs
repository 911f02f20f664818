/*
 * Before the form loads, translates the captions of the Code and Name columns of matrix "3" and
 * the form title, for forms whose FormTypeEx equals UdoCode.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    using SAPbouiCOM;

    class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "3" is read as a matrix, so the form must have such an item with Code and Name
            // columns.
            Matrix matrix = itemEvent.CurrentForm.Items.Item("3").Specific;
            matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
            matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");

            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}
