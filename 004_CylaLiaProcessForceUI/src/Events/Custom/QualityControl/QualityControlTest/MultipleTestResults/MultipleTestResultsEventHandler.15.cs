/*
 * Before the reference-code choose-from-list opens, narrows its choices using the property code
 * and test type held in the form's user data sources. A missing property code cancels the event.
 * Test type "T" applies test-result conditions and "I" applies item-property conditions. The
 * list's COM reference is released whether or not setting conditions fails, and any exception is
 * logged and shown to the user.
 */
using System;
using CylaLia.BaseLayer;
using CylaLia.Core;
using CylaLia.Core.DB;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Data;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.PreviewSystem;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    internal partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

            // Other choose-from-lists on this form pass through with no changes.
            if (cflEvent.ChooseFromListUID == "CFL_ReferenceCode")
            {
                try
                {
                    string prpCode = GetUserDataSourceValue(form, "PrpCode");
                    // Null and empty both count as missing, so the list cannot open until a
                    // property code is entered.
                    if(string.IsNullOrEmpty(prpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    string testType = GetUserDataSourceValue(form, "TestType");

                    // Any test type other than "T" or "I" leaves the list's existing conditions as
                    // they are.
                    if (testType == "T") 
                    {
                        ChooseFromList formCFL = form.ChooseFromLists.Item(cflEvent.ChooseFromListUID);
                        try
                        {
                            formCFL.SetConditions(GetTestResultsReferenceCodeConditions(form, prpCode));
                        }
                        finally
                        {
                            // Runs even if building or applying the conditions throws, so the COM
                            // reference is freed on every path.
                            Memory.ReleaseComObject(formCFL);
                        }
                    } 
                    else if (testType == "I") 
                    {
                        ChooseFromList formCFL = form.ChooseFromLists.Item(cflEvent.ChooseFromListUID);
                        try
                        {
                            formCFL.SetConditions(GetItemPropertiesReferenceCodeConditions(form, prpCode));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(formCFL);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
            }
        }
    }
}
