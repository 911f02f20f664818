/*
 * Handles a selection from the CFL_1 choose-from-list on the rework reason form. It copies the
 * first chosen row's Code and Name into the group fields of a rework reason object filled from the
 * form, then writes that object back to the form. Errors are registered with the shared exception
 * handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    internal class ReworkReasonEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_RWReasonCodes";
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Other choose-from-list controls on this form are ignored.
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
                {
                    // When nothing was chosen, SelectedObjects is null and the form is left
                    // unchanged.
                    if (itemEvent.CFL_Event.SelectedObjects == null)
                    {
                        return;
                    }
                    // Only row 0 is read, so if several rows are chosen, just the first sets the
                    // group.
                    var groupCode = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                    var groupName = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);
                    var reasonCodeUdo = Factory.UdoFactoryClass
                                                .CreateDocument(string.Empty, ObjectTypes.ReworkReason) as IReworkReason;
                    // Reading the form first means the object carries the form's other values when
                    // it is written back.
                    reasonCodeUdo.LoadFromForm(itemEvent.CurrentForm);
                    reasonCodeUdo.U_ReasonGroup = groupCode;
                    reasonCodeUdo.GroupName = groupName;
                    reasonCodeUdo.LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch (System.Exception e)
            {
                // Unlike the data handler, this passes errors to RegisterError rather than to
                // SetBubbleEvent.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
    }
}
