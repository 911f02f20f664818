/*
 * Before a form of the type named by UdoCode loads, gives the matrix in item 3 translated Code and
 * Name column headers and sets a translated form title.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    internal class ScrapReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item 3 must be a matrix with Code and Name columns for the cast and column lookups
            // to work.
            SAPbouiCOM.Matrix grid = itemEvent.CurrentForm.Items.Item("3").Specific;
            grid.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
            grid.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}
