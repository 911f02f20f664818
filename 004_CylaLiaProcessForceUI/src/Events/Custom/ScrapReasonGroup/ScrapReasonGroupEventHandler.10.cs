/*
 * Before the scrap reason group form loads, sets translated captions on the Code and Name columns
 * of matrix item "3" and on the form title. Events are claimed only for forms whose type equals
 * UdoCode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    class ScrapReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var matrix = (Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
            matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
            matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var FormType = itemEvent.FormTypeEx;

            // UdoCode is not set in this class, so the matched form type is whatever the base
            // class holds in it.
            return FormType == UdoCode;
        }
    }
}
