/*
 * Before the scrap reason group form loads, sets the form title and the Code and Name column
 * captions of matrix item "3" from translated messages. HandleEvent limits this to forms whose
 * type equals UdoCode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.Database.Interfaces.Constants;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    class ScrapReasonGroupEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Runs before load, so the form first appears with translated captions.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var matrix = itemEvent.CurrentForm.Items.Item("3").Specific as Matrix;
            matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Code_Column");
            matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("SCReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}
