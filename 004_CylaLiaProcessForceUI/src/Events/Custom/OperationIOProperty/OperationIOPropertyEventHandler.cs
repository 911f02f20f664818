/*
 * Handles item events on forms whose extended type is "DORBEFEN_OIOP_CODE": a change in the
 * operation code box, a link press in the word matrix, and word choices from a choose-from-list.
 * Each handler creates a new IOperationInOutProperty document through the UDO factory and fills it
 * from the current form. It then either writes the document back to the form or opens a related
 * form. No state is kept between events.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using PostSharp.Patterns.Diagnostics;
using System.Data;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public OperationIOPropertyEventHandler()
        {
        }
        [Log]
        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Returns true only for events from the form type named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "oprCodBox")
            {
                IOperationInOutProperty operation = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.IOperationInOutProperty) as global::CylaLia.ProcessForce.API.Documents.OperationInOutProperty.IOperationInOutProperty;
                // The document is read from the form and written straight back, so the form then
                // shows what the document holds after loading.
                operation.LoadFromForm(itemEvent.CurrentForm, true);
                operation.LoadToForm(itemEvent.CurrentForm);
            }

        }
        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                IOperationInOutProperty operation = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.IOperationInOutProperty) as global::CylaLia.ProcessForce.API.Documents.OperationInOutProperty.IOperationInOutProperty;
                operation.LoadFromForm(itemEvent.CurrentForm);
                operation.Words.SetCurrentLine(itemEvent.Row - 1);
                string wordCode = operation.Words.U_WordCode;
                if (!string.IsNullOrEmpty(wordCode))
                {
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", API.Tools.ItemUtils.ItemDetails.GetWordCode("", wordCode), API.Core.ObjectTypes.WordCode, false);
                }
                // Stops the default link handling even when the line has no word code and no form
                // was opened.
                base.SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Nothing to apply when the list returns no selection.
            if (itemEvent.CFL_Event.SelectedObjects == null) return;
            SAPbouiCOM.ChooseFromListEvent cfl = itemEvent.CFL_Event;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                IOperationInOutProperty IOprOperation = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IOperationInOutProperty) as global::CylaLia.ProcessForce.API.Documents.OperationInOutProperty.IOperationInOutProperty;
                IOprOperation.LoadFromForm(itemEvent.CurrentForm, true);
                for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                {
                    string wordCode = cfl.SelectedObjects.GetValue("U_WordCode", i);
                    if (i == 0)
                    {
                        IOprOperation.Words.SetCurrentLine(cfl.Row - 1 + i);
                    }
                    else
                    {
                        IOprOperation.Words.Add();
                    }
                    IOprOperation.Words.U_WordCode = wordCode;

                    // Moving the form from OK to update mode lets the changed lines be saved.
                    if(itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                // All changed lines are written back to the form once, after the loop ends.
                IOprOperation.LoadToForm(itemEvent.CurrentForm);
            }
        }
    }
}
