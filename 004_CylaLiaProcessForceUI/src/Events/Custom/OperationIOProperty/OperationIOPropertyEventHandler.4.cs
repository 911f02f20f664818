/*
 * Keeps the "DORBEFEN_OIOP_CODE" form in step with an operation in/out property document built by
 * the UDO factory. Each handler creates an empty document, fills it from the current form with
 * LoadFromForm, and works on its Words lines. Changes go back to the form through LoadToForm.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyEventHandler : ApplicationItemEvent
    {
        public OperationIOPropertyEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Only events whose form type matches the name in EnableEvent reach the handlers below.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "oprCodBox")
            {
                var oiop = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
                oiop.LoadFromForm(itemEvent.CurrentForm);
                // Nothing changes between the two calls, so the form is rewritten from the
                // document's own view of its data.
                oiop.LoadToForm(itemEvent.CurrentForm);
            }
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var oiop = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
                oiop.LoadFromForm(itemEvent.CurrentForm);
                oiop.Words.SetCurrentLine(itemEvent.Row - 1);
                var wordCode = oiop.Words.U_WordCode;
                if (!string.IsNullOrEmpty(wordCode))
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode(string.Empty, wordCode), CylaLia.ProcessForce.API.Core.ObjectTypes.Word, false);
                // Bubbling stops even when the word code is empty, so the matrix's own link action
                // never runs for this column.
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A missing selection leaves nothing to write.
            if (itemEvent.CFL_Event.SelectedObjects == null) return;
            var CFL_Event = itemEvent.CFL_Event;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                var oiop = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
                oiop.LoadFromForm(itemEvent.CurrentForm);
                for (var i = 0; i < CFL_Event.SelectedObjects.Rows.Count; i++)
                {
                    dynamic currWordCode = CFL_Event.SelectedObjects.GetValue("U_WordCode", i);
                    if (i == 0)
                        oiop.Words.SetCurrentLine(CFL_Event.Row - 1 + i);
                    else
                        oiop.Words.Add();

                    oiop.Words.U_WordCode = currWordCode;
                    // Moves the form from OK to update mode so the new codes count as an unsaved
                    // change.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                // The form shows the new codes only after this write-back.
                oiop.LoadToForm(itemEvent.CurrentForm);
            }
        }

    }
}
