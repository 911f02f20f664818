/*
 * Before the form loads, relabels a form's matrix column headers and title with translated text,
 * only for forms whose type equals UdoCode.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    [LogExceptions]
    class ReworkReasonGroupEventHandler: ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Acts as the filter, so OnFormLoadBefore runs only for forms whose FormTypeEx equals
            // UdoCode.
            return itemEvent.FormTypeEx == UdoCode;
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Matrix mtx = itemEvent.CurrentForm.Items.Item("3").Specific;

            // Captions are looked up by translation key on every load, so the headers follow the
            // current translations.
            mtx.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
            mtx.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");

            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
        }
    }
}
