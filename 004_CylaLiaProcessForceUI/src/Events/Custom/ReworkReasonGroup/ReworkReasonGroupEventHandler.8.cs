/*
 * Localizes a form before it loads by giving matrix item "3" translated captions for its Code and
 * Name columns and setting a translated form title. HandleEvent admits only events whose form type
 * equals UdoCode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    internal class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The cast requires item "3" to be a matrix that has columns named Code and Name.
            SAPbouiCOM.Matrix objClass = (SAPbouiCOM.Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
            objClass.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
            objClass.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Plain string equality, so any other form type leaves this handler out.
            return itemEvent.FormTypeEx == UdoCode;
        }
    }

}
