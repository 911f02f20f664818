/*
 * Relabels two matrix column headers and the form title with translated text when a form loads.
 * HandleEvent is the filter: the load handler applies only to forms whose FormTypeEx equals
 * UdoCode. Any exception is rethrown unchanged.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {


        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The item with UID "3" is cast to Matrix. If its Specific object is another type,
                // the cast throws and the exception reaches the caller.
                Matrix matrix = (Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
                matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
                matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");

                itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Ordinal, case-sensitive string comparison, so a form type that differs only in
                // letter case does not match.
                return itemEvent.FormTypeEx == UdoCode;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

    }
}
