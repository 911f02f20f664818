/*
 * Handles item events on forms of type "DORBEFEN_OIOP_CODE" by passing form data through an
 * operation in/out property document created by UdoFactoryClass. Each handler builds a fresh
 * document and fills it from the current form with LoadFromForm. It then reads or changes the
 * document's Words lines, and writes them back with LoadToForm where they changed; no state is
 * kept between events. The cases handled are validating the operation code box, pressing a
 * word-code link and choosing words from a choose-from-list.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Warehouse;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyEventHandler : ApplicationItemEvent
    {
        public OperationIOPropertyEventHandler()
        { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "oprCodBox")
            {
                IOperationInOutProperty oOperationInOutProperty =
                    UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.IOperationInOutProperty) as
                        IOperationInOutProperty;
                (oOperationInOutProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (oOperationInOutProperty as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                IOperationInOutProperty oOperationInOutProperty =
                    UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.IOperationInOutProperty) as
                        IOperationInOutProperty;
                (oOperationInOutProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                // Matrix rows are 1-based while Words lines are 0-based, so row 3 selects line
                // index 2.
                oOperationInOutProperty.Words.SetCurrentLine(itemEvent.Row - 1);

                var wordCode = oOperationInOutProperty.Words.U_WordCode;

                if (!string.IsNullOrEmpty(wordCode))
                {
                    // The word master data form opens only for a non-empty code, so clicking a row
                    // without a code does nothing.
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode(string.Empty, wordCode), ObjectTypes.Word, false);
                }
                // The default link handling is cancelled whether or not a form was opened.
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Returns when the list closes without a selection.
            if (itemEvent.CFL_Event.SelectedObjects == null) return;
            var cfl_event = itemEvent.CFL_Event;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                IOperationInOutProperty oOperationInOutProperty =
                    UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.IOperationInOutProperty) as
                        IOperationInOutProperty;
                (oOperationInOutProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                // The first selected word overwrites the row the list was opened from, and each
                // further word is appended as a new line. For example, three words picked from row
                // 2 set line index 1 to the first code and add two new lines for the others.
                for (int i = 0; i < cfl_event.SelectedObjects.Rows.Count; i++)
                {
                    string code = cfl_event.SelectedObjects.GetValue("U_WordCode", i);

                    if (i == 0)
                    {
                        // Since i is 0 here, this selects line Row - 1.
                        oOperationInOutProperty.Words.SetCurrentLine(cfl_event.Row - 1 + i);
                    }
                    else
                    {
                        oOperationInOutProperty.Words.Add();
                    }
                    oOperationInOutProperty.Words.U_WordCode = code;
                    // Moving the form from OK mode to update mode marks it as changed so the new
                    // words can be saved.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                (oOperationInOutProperty as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
    }
}
