/*
 * Reacts to item events on "DORBEFEN_SCReasonCodes" forms. When choose-from-list "CFL_1" returns,
 * the chosen group's Code and Name go into a scrap-reason UDO object loaded from the form. That
 * object is written back to the form, and an unchanged form is marked as modified.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    class ScrapReasonEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
            {
                // A null selection means nothing was chosen, so the form is left as it is.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                Form form = itemEvent.CurrentForm;
                // Only the first selected row (index 0) is read; any other selected rows are
                // ignored.
                var code = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                var name = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);
                // The object is filled from the form first, so that everything written back is the
                // form's current values plus the two group fields.
                var uiUDOBean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.U_ScrapReasons) as IScrapReasons;
                ((API.Core.UIUDOBean)uiUDOBean).LoadFromForm(itemEvent.CurrentForm);

                uiUDOBean.U_ReasonGroup = code;
                uiUDOBean.GroupName = name;

                ((API.Core.UIUDOBean)uiUDOBean).LoadToForm(itemEvent.CurrentForm);
                // Switching from OK to update mode flags the form as changed; add and find modes
                // are left alone.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }
    }
}
