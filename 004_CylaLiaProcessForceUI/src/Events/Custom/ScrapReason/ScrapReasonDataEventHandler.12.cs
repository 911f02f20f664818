/*
 * Handles data events for forms of type "DORBEFEN_SCReasonCodes". After a successful add it blanks
 * every user data source on the form. After a load it creates a scrap-reasons document from the
 * factory, reads the form into it and writes it back, keeping the form frozen meanwhile. Load
 * errors are reported through SetBubbleEvent with the exception message rather than thrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using PSource = PostSharp.Patterns.Diagnostics.LogSourceAttribute;
using PMethod = PostSharp.Patterns.Diagnostics.LogAttribute;
using PTag = PostSharp.Patterns.Diagnostics.LogTagAttribute;
using PostSharp.Patterns.Diagnostics;
using System.Runtime.CompilerServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when the form's type matches the one named in the attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clearing runs only when the add succeeded, so a failed add leaves the user's
                // entries on the form.
                if (businessObjectInfo.ActionSuccess)
                {
                    // Goes from index 0 to Count-1; a form with no user data sources leaves the
                    // loop without doing anything.
                    for (int i = 0; i < businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; i++)
                    {
                        businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item(i).ValueEx = string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form SAPForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redrawing while the document reads and rewrites the form; the
                    // finally block unfreezes it even when loading throws, so the form is never
                    // left frozen.
                    SAPForm.Freeze(true);
                    // The empty string is passed as the key, and the result is cast with 'as'. If
                    // it is not the expected type, the next call throws, and the catch below
                    // reports that error.
                    CylaLia.ProcessForce.API.Documents.IScrapReasons scReason = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ScrapReasons) as CylaLia.ProcessForce.API.Documents.IScrapReasons;
                    (scReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(SAPForm);
                    (scReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(SAPForm);
                }
                catch (Exception ex)
                {
                    // The error is handed to SetBubbleEvent with false and its message instead of
                    // reaching the outer rethrow.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    SAPForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
