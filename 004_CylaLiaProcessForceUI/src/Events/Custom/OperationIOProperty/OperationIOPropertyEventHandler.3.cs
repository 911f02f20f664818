/*
 * Reacts to item events on forms of type DORBEFEN_OIOP_CODE. Each handler creates a fresh
 * operation in/out property document and fills it from the current form with LoadFromForm. When
 * the oprCodBox field is validated, that document is written straight back to the form. A link
 * press in the word-code column opens the master data form for that row's word code. A
 * choose-from-list selection writes the chosen word codes into the Words lines before LoadToForm
 * pushes them back to the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{

    [EnableEvent("DORBEFEN_OIOP_CODE")]
    internal class OperationIOPropertyEventHandler : ApplicationItemEvent
    {
        public OperationIOPropertyEventHandler() : base()
        {
        }

        [Log(AttributePriority = 1)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from this form type reach the handlers below.
            return itemEvent.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }

        [Log(AttributePriority = 1)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "oprCodBox")
            {
                // Loading the form into the document and writing it straight back puts the
                // document's view of the form onto it right after the operation code is validated.
                IOperationInOutProperty document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OID_OperationInOutPropertyDocument) as IOperationInOutProperty;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }  
        }

        [return: LogIgnore]
        [Log(AttributePriority = 2)]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                IOperationInOutProperty document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OID_OperationInOutPropertyDocument) as IOperationInOutProperty;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                document.Words.SetCurrentLine(itemEvent.Row - 1);
                string itemCode = document.Words.U_WordCode;
                // An empty word code opens no form.
                if (!String.IsNullOrEmpty(itemCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", itemCode), ObjectTypes.OID_ScrapDefinition, false);
                }
                // Bubbling is cancelled whenever this column's link is pressed, even when no form
                // was opened, so the default link behaviour never runs.
                SetBubbleEvent(false);
            }
        }

        [Log(AttributePriority = 2)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // With no selection there is nothing to write, so the handler stops here.
            if (itemEvent.CFL_Event.SelectedObjects == null )
                return;
            ChooseFromListEvent cflEvent = (itemEvent.CFL_Event as ChooseFromListEvent);
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                IOperationInOutProperty document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OID_OperationInOutPropertyDocument) as IOperationInOutProperty;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                
                for (int i = 0;i < cflEvent.SelectedObjects.Rows.Count;i++)
                {
                    string itemCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                    if (i == 0)
                    {
                        document.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                    }
                    else
                    {
                        document.Words.Add();
                    }
                    
                    document.Words.U_WordCode = itemCode;
                    // Switching from OK to update mode marks the form as changed after the new
                    // codes are written.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    { 
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
    }
}
