/*
 * Localizes a form before it loads: it sets the two matrix column captions and the form title from
 * translation keys. It claims only item events whose form type equals UdoCode.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    internal class ReworkReasonGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Looks up the item with ID "3" and casts it to a Matrix; the cast throws if that item
            // is not a matrix.
            Matrix matrix = (Matrix)itemEvent.CurrentForm.Items.Item("3").Specific;
            matrix.Columns.Item("Code").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Code_Column");
            matrix.Columns.Item("Name").TitleObject.Caption = Translation.GetTranslatedMessage("RWReasonGroup_Name_Column");
            itemEvent.CurrentForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription");

        }

        /// <summary>
        /// Decides which item events reach this handler: true only when the event's FormTypeEx
        /// exactly matches UdoCode.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == UdoCode;
        }
    }
}
