/*
 * Handles SAP Business One UI events for one form type by syncing the form with an
 * IOperationInOutProperty document. The validate, link and choose-from-list handlers each create
 * that document through the UDO factory and load the current form's values into it. They then read
 * or edit it, and where needed write it back to the form. LoadFromForm must run before the
 * document is read or edited, and LoadToForm after edits, or the form shows stale values.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.DBFactory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyEventHandler : ApplicationItemEvent
    {
        public OperationIOPropertyEventHandler()
        {
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from this form type reach the handlers below.
            return itemEvent.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "oprCodBox")
            {
                // The document is read from the form and written straight back with no edits in
                // between.
                var doc = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.eParentPhase) as IOperationInOutProperty;
                (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (doc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
             if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
             {
                 var doc = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.eParentPhase) as IOperationInOutProperty;
                 (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                 doc.Words.SetCurrentLine(itemEvent.Row - 1);
                 var sWordCode = doc.Words.U_WordCode;
                 if (!string.IsNullOrEmpty(sWordCode))
                 {
                     FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", sWordCode));
                 }
                 // Stops the default link action even when the word code is empty, so nothing
                 // opens in that case.
                 SetBubbleEvent(false);
             }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.SelectedObjects != null)
            {
                ChooseFromListEvent cfl = itemEvent.CFL_Event;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    var doc = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.eParentPhase) as IOperationInOutProperty;
                    (doc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                    {
                        string sWordCode = cfl.SelectedObjects.GetValue("U_WordCode", i);
                        if (i == 0)
                        {
                            doc.Words.SetCurrentLine(cfl.Row - 1 + i);
                        }
                        else
                        {
                            doc.Words.Add();
                        }

                        doc.Words.U_WordCode = sWordCode;

                        // Switching from OK to update mode marks the form as changed so the new
                        // values can be saved.
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    (doc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
        }
    }
}
