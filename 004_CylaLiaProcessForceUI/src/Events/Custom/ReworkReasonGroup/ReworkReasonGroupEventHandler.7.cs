/*
 * Before a form of the handled type loads, sets the captions of two columns of its matrix item "3"
 * and the form title to translated messages. HandleEvent returns true only for events whose
 * FormTypeEx equals UdoCode.
 */
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    [Log]
    class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Translate matrix column
            Matrix matrix = (Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
            // The columns are fetched by the UIDs "Code" and "Name", so those must exist in the
            // matrix before the form title is set.
            matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
            matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");

            // Translate formtitle
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}
