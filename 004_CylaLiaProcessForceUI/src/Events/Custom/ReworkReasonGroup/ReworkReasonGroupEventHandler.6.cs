/*
 * Localizes a form before it loads: it retitles the Code and Name columns of matrix item "3" and
 * the form title from translation keys, and claims only events whose FormTypeEx equals UdoCode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    class ReworkReasonGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
            SAPbouiCOM.Matrix oMatrix = itemEvent.CurrentForm.Items.Item("3").Specific;
            oMatrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
            oMatrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
        }
        /// <summary>
        /// Returning true only on a match keeps this handler off every other form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == UdoCode;

        }
    }
}
