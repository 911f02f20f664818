/*
 * Relabels the rework reason group form as it loads. The matrix column captions and the form title
 * come from translation lookups, and HandleEvent limits the handler to forms whose type matches
 * UdoCode.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Tables;
using CylaLia.ProcessForce.API.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "3" is cast straight to a Matrix, so the cast throws if that item is some other
            // control.
            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
            matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
            matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");

            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");

        }

        /// <summary>
        /// Returns true only when the form type equals UdoCode exactly, so other forms skip
        /// OnFormLoadBefore.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}
