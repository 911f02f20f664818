/*
 * Localizes a form as it loads. Events are accepted only when the form's FormTypeEx equals
 * UdoCode. Before load, the Code and Name column captions of the matrix in item "3" and the form
 * title are replaced with translated messages.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == UdoCode;
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Item "3" must exist and be a matrix; otherwise the lookup or cast throws, and
                // the catch rethrows it unchanged.
                Matrix mtx = (Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
                mtx.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
                mtx.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");
                itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
            }
            catch
            {
                throw;
            }
        }

    }
}
