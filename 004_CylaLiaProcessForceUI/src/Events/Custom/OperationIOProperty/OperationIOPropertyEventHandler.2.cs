/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_OIOP_CODE". Each handler
 * creates an operation in/out property document through the factory, fills it from the current
 * form, reads or changes it, and writes it back when needed. The form therefore holds the state
 * between events. Validating the operation code box re-renders the form, a link press in the word
 * matrix opens the word code master data form, and a word code choose-from-list fills matrix rows.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.Menus;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public OperationIOPropertyEventHandler() : base() { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the matching form type are handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_OIOP_CODE";

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID == "oprCodBox")
            {
                // Reading the form into the document and writing it straight back re-renders the
                // form from the document once the operation code is validated.
                var iopp = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty);

                (
                iopp as UIUDOBean
                ).LoadFromForm(itemEvent.CurrentForm);
                (iopp as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var operInOutProp = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty);
                (operInOutProp as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                operInOutProp.Words.SetCurrentLine(itemEvent.Row - 1);
                string wordCode = operInOutProp.Words.U_WordCode;
                if (!string.IsNullOrEmpty(wordCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode(string.Empty, wordCode), ObjectTypes.CmbWordsCode, false);
                }

                // The default link action is cancelled even when no word code was found and no
                // form was opened.
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.SelectedObjects != null)
            {

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;

                    IOperationInOutProperty iopp = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty);

                    (
                    iopp as UIUDOBean
                    ).LoadFromForm(itemEvent.CurrentForm);

                    for (int i = 0; i < oCFLEvento.SelectedObjects.Rows.Count; i++)
                    {
                        string value = oCFLEvento.SelectedObjects.GetValue("U_WordCode", i);

                        if (i == 0)
                        {
                            iopp.Words.SetCurrentLine(oCFLEvento.Row - 1 + i);
                        }
                        else
                        {
                            iopp.Words.Add();
                        }
                        iopp.Words.U_WordCode = value;
                        // Only OK mode is switched to update mode, which marks the form as having
                        // unsaved changes. Other modes stay as they are.
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    (
                    iopp as UIUDOBean
                    ).LoadToForm(itemEvent.CurrentForm);
                }
            }
        }
    }


}
