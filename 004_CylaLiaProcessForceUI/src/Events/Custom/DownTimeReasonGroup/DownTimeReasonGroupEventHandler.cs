/*
 * Prepares the down time reason group form and filters its events. Before the form loads,
 * translated captions are set on the Code and Name columns of matrix item "3" and on the form
 * title. HandleEvent accepts only forms whose type equals UdoCode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.CustomSupport.DownTimeReason;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReasonGroup
{
    using CylaLia.Core.Wrappers;
    using PostSharp.Patterns.Diagnostics;
    [EnableEvent("CT_DS_DTReaonGroup")]
    [Log]
    public partial class DownTimeReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "3" is cast to a matrix, so the cast fails if that item holds another control.
            SAPbouiCOM.Matrix mtx = (SAPbouiCOM.Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
            mtx.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("DTReasonGroup_Code_Column");
            mtx.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("DTReasonGroup_Name_Column");
            // The title uses the table's description text rather than the column texts.
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_DownTimeReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            
            return itemEvent.FormTypeEx == UdoCode;
        } // HandleEvent
    }
}
