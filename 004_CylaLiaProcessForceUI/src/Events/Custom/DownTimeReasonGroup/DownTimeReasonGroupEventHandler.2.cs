/*
 * Translates the reason-group form before it loads. The matrix in item 3 gets translated captions
 * for its Code and Name columns, and the form gets a translated title. HandleEvent limits this to
 * forms whose type equals UdoCode.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReasonGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("CT_DS_DTReaonGroup")]
    public class DownTimeReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Matrix oMatrix = itemEvent.CurrentForm.Items.Item("3").Specific;
            oMatrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("DTReasonGroup_Code_Column");
            oMatrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("DTReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_DownTimeReasonGroupTableUdoDescription");

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}
