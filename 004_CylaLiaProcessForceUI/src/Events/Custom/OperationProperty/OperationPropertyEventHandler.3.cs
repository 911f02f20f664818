/*
 * Handles item events for one form type, each time building a fresh operation-property document
 * from the form, working on it and, where needed, writing it back. When the operation code box is
 * validated, the form is reloaded through the document. A link press in the words matrix opens a
 * master data form for that line's word code. A choose-from-list pick fills the selected word
 * codes into the matrix. No state is kept between events; each handler reads the form again.
 */
using System.Windows.Forms;
using CylaLia.Core.Callbacks;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.EventHandling;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Logging;
using CylaLia.ProcessForce.API.Documents.Operation_Cost;
using CylaLia.ProcessForce.API.Documents.OperationCost;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.ProcessForce.API.Tools;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.OperationCosting;
using CylaLia.ProcessForce.UI.UserDefinedMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using BoEventTypes = SAPbouiCOM.BoEventTypes;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    [EnableEvent(
    "DORBEFEN_OperationProp")]
    [ExtremelyVerbose(ExcludeByNamePattern = ".*Min")]
    class OperationPropertyEventHandler : ApplicationItemEvent
    {
       public OperationPropertyEventHandler() : base() { }

        [ExtremelyVerbose(ExcludeByNamePattern = ".*Min")]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only an exact form type match returns true, so events from every other form are
            // skipped by this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_OperationProp";
        }

        [ExtremelyVerbose(ExcludeByNamePattern = ".*Min")]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "oprCodBox":
                   
                    var opr1 = UdoFactoryClass.CreateDocument("",ObjectTypes.PF_OperationProperty_UDO) as IOperationProperty;

                    // The form is read into the document with the second argument set to true,
                    // then written straight back, so the form shows the document's state after the
                    // new operation code.
                    opr1.LoadFromForm(itemEvent.CurrentForm, true);
                    opr1.LoadToForm(itemEvent.CurrentForm);
                    break;
            }
        }

        [ExtremelyVerbose(ExcludeByNamePattern = ".*Min")]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "iprWrdMtx":
                    switch (itemEvent.ColUID)
                    {
                        case "wrdCodCol":
                            var opr2 = UdoFactoryClass.CreateDocument("",
                                    ObjectTypes.PF_OperationProperty_UDO) as IOperationProperty;

                            opr2.LoadFromForm(itemEvent.CurrentForm);
                            // Event rows count from 1 and document lines from 0, so clicking row 3
                            // selects line index 2.
                            opr2.Words.SetCurrentLine(itemEvent.Row - 1);

                            var opr2WordCode = opr2.Words.U_WordCode;
                            // With an empty word code no form opens, but bubbling is still turned
                            // off below.
                            if (!string.IsNullOrEmpty(opr2WordCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_34", global::CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetWordCode(string.Empty, opr2WordCode),
                                   ObjectTypes.PF_WorkInstructions_UDO, false);
                            }
                            // Turns off default link handling for this column every time, even
                            // when no form was opened.
                            SetBubbleEvent(false);

                            break;
                    }
                    break;
            }
        }

        [ExtremelyVerbose(ExcludeByNamePattern = ".*Min")]
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            const string keyCol = "U_WordCode";
            SAPbouiCOM.ChooseFromListEvent oCFLEvent;

            // With no selection the form is left unchanged.
            if (itemEvent.CFL_Event.SelectedObjects == null)
                return;
            oCFLEvent = itemEvent.CFL_Event;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                var opr3 = UdoFactoryClass.CreateDocument("",ObjectTypes.PF_OperationProperty_UDO) as IOperationProperty;
                opr3.LoadFromForm(itemEvent.CurrentForm, true);
                for (var i = 0; i < oCFLEvent.SelectedObjects.Rows.Count; i++)
                {
                    string val = oCFLEvent.SelectedObjects.GetValue(keyCol, i);
                    // The first selected row overwrites the line the list was opened from, and
                    // each later one goes on a new line from Add. Picking three codes from row 2
                    // therefore sets line index 1 and adds two more lines.
                    if (i == 0)
                        opr3.Words.SetCurrentLine(oCFLEvent.Row - 1 + i);
                    else
                        opr3.Words.Add();
                    opr3.Words.U_WordCode = val;

                    // Moving the form from OK to update mode marks it as changed, so the user has
                    // to save; any other mode is left as it is.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                // Only this write-back shows the changed lines on screen; the loop edits just the
                // document object.
                opr3.LoadToForm(itemEvent.CurrentForm);
            }
        }
    }
}
