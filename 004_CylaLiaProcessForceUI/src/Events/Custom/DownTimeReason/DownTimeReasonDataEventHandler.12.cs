/*
 * Handles data events of the down-time reason code form. After a record loads, it builds a
 * down-time reason document, fills it from the form and writes it back while the form is frozen;
 * after an add, it empties one edit field.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Application.Logging;
using PostSharp.Patterns.Diagnostics;

#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{

        /// <summary>
        /// Registers this handler for data events of the form type "DORBEFEN_DTReasonCodes";
        /// HandleEvent repeats the same check, so both strings must change together.
        /// </summary>
        [EnableEvent("DORBEFEN_DTReasonCodes")]
        internal class DownTimeReasonDataEventHandler : ApplicationDataEvent
        {
                        
            public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            {
                // String equality here is ordinal and case-sensitive, so the form type must match
                // exactly.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
            }


            public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
            {                       
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DownTimeReason) as IDownTimeReason;
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                }
                catch (System.Exception ex)
                {
                    // Errors from creating or syncing the document go to SetBubbleEvent with their
                    // message rather than propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when loading
                    // throws.
                    form.Freeze(false);
                }
            }

            /// <summary>
            /// The grpCodCmb item must be an EditText, since the as-cast would otherwise give null.
            /// </summary>
            public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
            {              
                ((businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific)as SAPbouiCOM.EditText).Value = string.Empty;
            }
        }
    }
