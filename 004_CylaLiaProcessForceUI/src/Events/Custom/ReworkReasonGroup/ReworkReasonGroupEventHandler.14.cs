/*
 * Before the form loads, translated captions go on the Code and Name columns of matrix item "3",
 * and a translated title goes on the form.
 */
using CylaLia.Core.Standard;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Matrix oMatrix = itemEvent.CurrentForm.Items.Item("3").Specific;
            oMatrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
            oMatrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
        }

        /// <summary>
        /// This handler only takes events whose form type equals UdoCode, so the relabelling in
        /// OnFormLoadBefore applies only to that form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}
