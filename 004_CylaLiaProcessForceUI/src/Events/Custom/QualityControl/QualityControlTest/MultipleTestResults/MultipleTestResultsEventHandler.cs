/*
 * Narrows the reference code choose-from-list on this form before it opens. When CFL_ReferenceCode
 * fires, the handler reads the PrpCode and TestType user data source values. It cancels the event
 * if no property code is set. Otherwise it applies conditions built for test results (type "T") or
 * item properties (type "I").
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    /// <summary>
    /// Binds this handler to forms of type DORBEFEN_QCTMulTsRs, so the choose-from-list logic below
    /// runs only on that form.
    /// </summary>
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        public MultipleTestResultsEventHandler()
        {
        }

        /// <summary>
        /// Reacts only to CFL_ReferenceCode, and the conditions it sets decide which rows the list
        /// offers.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent CFLEvent = itemEvent.CFL_Event;
            if (CFLEvent.ChooseFromListUID == "CFL_ReferenceCode")
            {
                    try
                    {
                        string prpCode = GetUserDataSourceValue(form, "PrpCode");
                        if(string.IsNullOrEmpty(prpCode))
                        {
                            // Cancelling the bubble keeps the list from opening at all while no
                            // property code has been chosen.
                            SetBubbleEvent(false);
                            return;
                        }
                        string type = GetUserDataSourceValue(form, "TestType");
                        // Any other TestType value leaves the list's existing conditions
                        // untouched.
                        if (type == "T")
                        {
                            ChooseFromList cfl = form.ChooseFromLists.Item(CFLEvent.ChooseFromListUID);
                            try
                            {
                                cfl.SetConditions(GetTestResultsReferenceCodeConditions(form, prpCode));
                            }
                            finally
                            {
                                // The COM wrapper is released even when building or setting the
                                // conditions throws.
                                Memory.ReleaseComObject(cfl);
                            }
                        }
                        else if (type == "I")
                        {
                            ChooseFromList cfl = form.ChooseFromLists.Item(CFLEvent.ChooseFromListUID);
                            try
                            {
                                cfl.SetConditions(GetItemPropertiesReferenceCodeConditions(form, prpCode));
                            }
                            finally
                            {
                                Memory.ReleaseComObject(cfl);
                            }
                        }
                }
                    catch (System.Exception ex)
                    {
                        // Failures are registered and shown to the user instead of propagating out
                        // of the event handler.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                }
        }
    }
}
