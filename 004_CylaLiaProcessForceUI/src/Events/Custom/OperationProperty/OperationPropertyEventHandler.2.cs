/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_OperationProp". Each handler
 * creates a new operation property document through the UDO factory and fills it from the current
 * form with LoadFromForm. The validation and choose-from-list handlers then write the document
 * back to the form with LoadToForm. The link handler only reads the selected word line from it.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.OperationProperty;
    using CylaLia.ProcessForce.API.Interfaces;
    using CylaLia.ProcessForce.API.Tools.ItemUtils;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.UI.Helpers;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_OperationProp")]
    internal class OperationPropertyEventHandler : ApplicationItemEvent
    {
        #region Constructor

        public OperationPropertyEventHandler()
        {
        }

        #endregion Constructor

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from this form type reach the overrides below.
            return (itemEvent.FormTypeEx == "DORBEFEN_OperationProp");
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "oprCodBox")
            {
                // After the code box is validated, the document is read from the form and written
                // straight back, so the form shows whatever loading that code puts into it.
                var property = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
                (property as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (property as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                IOperationProperty property = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
                (property as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (property.Words as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);

                string operationPropertyLookupCode = property.Words.U_WordCode;
                // An empty word code opens no form, but the bubble is still cancelled below.
                if (!string.IsNullOrEmpty(operationPropertyLookupCode))
                {
                    FormOpener.OpenMasterDataForm(
                    "DORBEFEN_34",
                    ItemDetails.GetWordCode("", operationPropertyLookupCode),
                    API.Core.ObjectTypes.OperationTypes,
                    false);
                }

                // Cancels the default link handling for this column, whether or not a form was
                // opened.
                this.SetBubbleEvent(false);
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A cancelled chooser has no selection, so there is nothing to apply.
            if (itemEvent.CFL_Event.SelectedObjects == null) return;
            var cfl = itemEvent.CFL_Event;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                IOperationProperty property = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationProperty) as IOperationProperty;
                (property as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                {
                    string operationPropertyLookupCode = (cfl.SelectedObjects.GetValue("U_WordCode", i));
                    if (i == 0)
                        (property.Words as IUDOChildBean).SetCurrentLine(cfl.Row - 1 + i);
                    else
                        (property.Words as IUDOChildBean).Add();
                    
                    property.Words.U_WordCode = operationPropertyLookupCode;
                    // The form leaves OK mode so it shows as changed and can be saved.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                }
                

                (property as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
    }
}
