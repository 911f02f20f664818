/*
 * Before the form loads, replaces the captions of the "Code" and "Name" columns of matrix item "3"
 * and the form title with translated texts, for forms whose type matches UdoCode.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    class ScrapReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "3" must be a matrix with "Code" and "Name" columns, or the cast and column
            // lookups below fail.
            Matrix grid = itemEvent.CurrentForm.Items.Item("3").Specific;
            grid.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
            grid.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // UdoCode is not declared here, so the base class supplies it.
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}
