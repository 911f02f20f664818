/*
 * Handles item events for the scrap reason code form. It accepts only events whose form type
 * matches. After a selection in choose-from-list CFL_1, it copies the chosen group's code and name
 * into the form through a scrap reason document. The document is read from the form first and
 * written back after the two fields are set, and a form in OK mode is switched to update mode.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using Documents = CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;
using System;
using CylaLia.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_SCReasonCodes")]
    class ScrapReasonEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        [Log()]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This string matches the one in the EnableEvent attribute, so both select the
                // same form type.
                return itemEvent.FormTypeEx == "DORBEFEN_SCReasonCodes";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log()]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
                {
                    // When nothing was selected the form is left untouched.
                    if (itemEvent.CFL_Event.SelectedObjects == null)
                        return;
                    Form form = itemEvent.CurrentForm;
                    // Only the first selected row, index 0, is used, even if several were chosen.
                    var reasonGroupCode = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                    var reasonGroupName = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);

                    Documents.IScrapReasons document = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.SCReasonCodes) as Documents.IScrapReasons;
                    // Reading the whole form first keeps the user's other unsaved entries, because
                    // LoadToForm writes every document value back.
                    document.LoadFromForm(itemEvent.CurrentForm);
                    document.U_ReasonGroup = reasonGroupCode;
                    document.GroupName = reasonGroupName;
                    document.LoadToForm(itemEvent.CurrentForm);

                    // Add and find modes are left as they are, and only a form in OK mode is
                    // switched.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
