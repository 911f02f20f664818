/*
 * Handles item events on DORBEFEN_OperationProp forms. Validating oprCodBox reads the document
 * from the form and writes it back. A link press in the word code column opens that word's master
 * data form and suppresses the default link action. Choosing word codes from CFL_WordCode writes
 * them into the Words child lines of the document, which then goes back to the form in one call.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.Interfaces;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.UI.FormTypes;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    [EnableEvent("DORBEFEN_OperationProp")]
    class OperationPropertyEventHandler : ApplicationItemEvent
    {
        public OperationPropertyEventHandler()
        {
        }
     
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OperationProp";
        }

        #region ItemEvents
        #region Validate
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The round trip lets the form show whatever LoadToForm sets for the newly entered
            // code.
            if (itemEvent.ItemUID == "oprCodBox")
            {
                IOperationProperty operationPropertyDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.T_OperationProperty) as IOperationProperty;

                (operationPropertyDocument as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (operationPropertyDocument as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
        #endregion

        #region LinkPress
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                IOperationProperty operationPropertyDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.T_OperationProperty) as IOperationProperty;
                (operationPropertyDocument as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                (operationPropertyDocument.Words as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);

                string wordCode = operationPropertyDocument.Words.U_WordCode;

                // A blank word code opens nothing.
                if (!string.IsNullOrEmpty(wordCode))
                {
                    // Opens form DORBEFEN_34 for the Words object, keyed by what
                    // ItemDetails.GetWordCode returns for the code.
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode(string.Empty, wordCode), ObjectTypes.T_Words, false);
                }

                // The default link action is cancelled for this column every time, even when no
                // form was opened.
                this.SetBubbleEvent(false);
            }
        }
        #endregion

        #region CFL
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Nothing is written when the list closes with no selection.
            if (itemEvent.CFL_Event.SelectedObjects == null)
                return;

            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            

            // All selected codes are set on the document first, then written to the form in one
            // LoadToForm call after the loop.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                IOperationProperty operationPropertyDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.T_OperationProperty) as IOperationProperty;
                (operationPropertyDocument as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);


                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                {
                    string wordCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);

                    if (i == 0)
                    {
                        (operationPropertyDocument.Words as IUDOChildBean).SetCurrentLine(cflEvent.Row - 1 + i);
                    }
                    else
                    {
                        (operationPropertyDocument.Words as IUDOChildBean).Add();
                    }

                    operationPropertyDocument.Words.U_WordCode = wordCode;

                    // A change made in OK mode moves the form to update mode, so the record counts
                    // as modified.
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }

                (operationPropertyDocument as UIUDOBean).LoadToForm(itemEvent.CurrentForm);

            }
        }
        #endregion
        #endregion
    }
}
