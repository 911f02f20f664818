/*
 * Handles item events on the DORBEFEN_SCReasonCodes form. When the user picks a row from the CFL_1
 * choose-from-list, it copies the chosen Code and Name into the scrap-reason document's reason
 * group fields. The document is filled from the form, changed, and then written back to the form,
 * so the form's other field values come through the round trip with the new group. An unchanged
 * form is then switched to update mode so the edit can be saved.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonEventHandler : ApplicationItemEvent
    {
        [PostSharp.Patterns.Diagnostics.Log(Level = PostSharp.Patterns.Diagnostics.LogLevel.EnableExceptions, ConfigurationName = "RealtimeSample")]

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The handlers in this class run only for this form type.
            return itemEvent.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        #region OnChooseFromList
        [PostSharp.Patterns.Diagnostics.Log(Level = PostSharp.Patterns.Diagnostics.LogLevel.EnableExceptions, ConfigurationName = "RealtimeSample")]

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Other choose-from-lists on the form are ignored.
            if (itemEvent.CFL_Event.ChooseFromListUID != "CFL_1")
            {
                return;
            }
            // A null selection, such as a cancelled choice, leaves the form untouched.
            if (itemEvent.CFL_Event.SelectedObjects == null)
            {
                return;
            }
            var form = itemEvent.CurrentForm;
            // Only the first selected row (index 0) is read; any further selected rows are
            // ignored.
            var Code = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
            var Name = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);
            CylaLia.ProcessForce.API.Documents.IScrapReasons documentG = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfoScrapReasonUDO) as CylaLia.ProcessForce.API.Documents.IScrapReasons);
            (documentG as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
            // The chosen Code fills U_ReasonGroup and the chosen Name fills GroupName.
            documentG.U_ReasonGroup = Code;
            documentG.GroupName = Name;
            (documentG as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            // Only OK mode is switched; add or find mode is left as it is.
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
        }
        #endregion
    }
}
