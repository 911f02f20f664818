/*
 * Handles item events for forms of type DORBEFEN_OIOP_CODE, working on the form's data through an
 * operation in/out property business object. Each handler creates that object from the UDO factory
 * and loads the current form into it before reading or changing it. Changed values reach the
 * screen only when the object is loaded back into the form. Matrix rows are 1-based while the
 * object's word lines are addressed 0-based, so row numbers are shifted by one.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from this form type reach the overrides below.
            return itemEvent.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "oprCodBox")
            {
                // Loading the form into the object and straight back out lets the object rewrite
                // the form from its own state after the operation code box is validated.
                var BO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ProductionOrderForm2) as IOperationInOutProperty;
                (BO as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (BO as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var BO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ProductionOrderForm2) as IOperationInOutProperty;
                (BO as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                // Matrix row 3 maps to word line index 2.
                BO.Words.SetCurrentLine(itemEvent.Row - 1);
                string wordCode = BO.Words.U_WordCode;
                if (!string.IsNullOrEmpty(wordCode))
                {
                    // The master data form opens only when the clicked line holds a word code.
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode(string.Empty, wordCode), ObjectTypes.UDO_ProductionOrderForm1, false);
                }
                // Cancels the default link behaviour even when no form was opened.
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Nothing runs when the choose-from-list returned no selection.
            if (itemEvent.CFL_Event.SelectedObjects != null)
            {
                ChooseFromListEvent o_eventinfo = itemEvent.CFL_Event;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    var BO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_ProductionOrderForm2) as IOperationInOutProperty;
                    (BO as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    for (var i = 0; i < o_eventinfo.SelectedObjects.Rows.Count; i++)
                    {
                        string wordCode = o_eventinfo.SelectedObjects.GetValue("U_WordCode", i);
                        // The first selection overwrites the row the list was opened from, and
                        // later ones are appended. Choosing three codes from row 2 sets line index
                        // 1, then adds two new lines.
                        if (i == 0)
                        {
                            BO.Words.SetCurrentLine(o_eventinfo.Row - 1 + i);
                        }
                        else
                        {
                            BO.Words.Add();
                        }
                        BO.Words.U_WordCode = wordCode;
                        // Moving from OK to update mode marks the form as changed.
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    (BO as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
        }
    }
}
