/*
 * Handles item events for the "DORBEFEN_OperationProp" form type. Each handler builds a fresh
 * operation-property document from the factory, fills it from the current form, changes it, and
 * then reads from it or writes it back. Validating the operation code box round-trips the form
 * through the document. A link press in the word-code column opens the word-code master data form,
 * and a choose-from-list selection writes the chosen word codes into the words matrix.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.ProcessForce.UI.Events;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OperationProp")]
    internal class OperationPropertyEventHandler : global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public OperationPropertyEventHandler()
        {
        }
        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            bool result;
            // Only events from this form type are accepted, and events from any other form type
            // return false.
            result = (itemEvent.FormTypeEx == "DORBEFEN_OperationProp");
            return result;
        }
        public override void OnValidateAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "oprCodBox")
            {
                // Reading the form into the document and writing it straight back refreshes the
                // form from the document's view of the data after the code changes.
                IOperationProperty operationProperty = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.D_OperationProperty) as IOperationProperty;
                (operationProperty as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (operationProperty as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                IOperationProperty operationProperty = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.D_OperationProperty) as IOperationProperty;
                // Get current data from form
                (operationProperty as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                // Set current row
                (operationProperty.Words as API.Core.IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                string wordCode = operationProperty.Words.U_WordCode;
                // An empty cell opens nothing, but the event is still stopped below.
                if (!string.IsNullOrEmpty(wordCode))
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", API.Tools.ItemUtils.ItemDetails.GetWordCode("", wordCode), API.Core.ObjectTypes.D_WordCodes, false);

                // Stopping the bubble keeps the default link handling from running after the
                // custom form is opened.
                SetBubbleEvent(false);
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // When nothing is selected there is nothing to write, so the form is left unchanged.
            if (itemEvent.CFL_Event.SelectedObjects != null)
            {
                SAPbouiCOM.ChooseFromListEvent cfgEvt = itemEvent.CFL_Event;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    IOperationProperty operationProperty = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.D_OperationProperty) as IOperationProperty;
                    (operationProperty as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    for (int i = 0; i < cfgEvt.SelectedObjects.Rows.Count; i++)
                    {
                        string value = cfgEvt.SelectedObjects.GetValue("U_WordCode", i);
                        if (i == 0)
                        {
                            (operationProperty.Words as API.Core.IUDOChildBean).SetCurrentLine(cfgEvt.Row - 1 + i);
                        }
                        else
                        {
                            (operationProperty.Words as API.Core.IUDOChildBean).Add();
                        }
                        operationProperty.Words.U_WordCode = value;
                        // Switching from OK to update mode marks the form as changed so the new
                        // codes can be saved.
                        if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    (operationProperty as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
        }
    }
}
