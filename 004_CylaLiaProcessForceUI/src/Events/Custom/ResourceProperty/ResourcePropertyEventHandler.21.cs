/*
 * Handles item events on the resource property form. It resizes the form from an XML layout,
 * reloads the form through a fresh document after rscCodBox is validated, and opens the word
 * master data form from the word-code link. It also writes choose-from-list word codes into the
 * iprWrdMtx lines. It reads the Load user data source as a countdown: while Load is positive, each
 * matrix load is cancelled and Load is lowered by one.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using static CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;


namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        public ResourcePropertyEventHandler()
        {
            // The resize info is built once per handler instance from the form's XML layout file.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rscCodBox")
            {
                // Round-trips the form through a new document: LoadFromForm reads the edited code
                // and LoadToForm writes the document's values back.
                IResourceProperty pfUdo = CreateDocument(string.Empty, ObjectTypes.UDO_T_ORHP) as IResourceProperty;
                (pfUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (pfUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                IResourceProperty pfUdo = CreateDocument(string.Empty, ObjectTypes.UDO_T_ORHP) as IResourceProperty;
                (pfUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                pfUdo.Words.SetCurrentLine(itemEvent.Row - 1);
                string wordCode = pfUdo.Words.U_WordCode;
                if (!string.IsNullOrEmpty(wordCode))
                {
                    // The master data form opens only for a row that holds a word code.
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", wordCode), ObjectTypes.UDO_T_ORWR, false);
                }
                // The default link action on this column is always cancelled, even when no form
                // was opened.
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A list closed without a selection leaves the form unchanged.
            if (itemEvent.CFL_Event.SelectedObjects == null)
                return;

            ChooseFromListEvent CFLEvent = itemEvent.CFL_Event;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                IResourceProperty pfUdo = CreateDocument(string.Empty, ObjectTypes.UDO_T_ORHP) as IResourceProperty;
                (pfUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                for (int i = 0; i < CFLEvent.SelectedObjects.Rows.Count; i += 1)
                {
                    string wordCode = CFLEvent.SelectedObjects.GetValue("U_WordCode", i);
                    if (i == 0)
                    {
                        pfUdo.Words.SetCurrentLine(CFLEvent.Row - 1 + i);
                    }
                    else
                    {
                        pfUdo.Words.Add();
                    }
                    pfUdo.Words.U_WordCode = wordCode;

                    // A form in OK mode is switched to update mode so the new codes count as a
                    // change.
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                }
                (pfUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
            var form = itemEvent.CurrentForm;
            try
            {
                // With Load at 1, this load is cancelled and Load becomes 0, so the next load
                // runs. A missing source or a non-numeric value throws, is caught, and lets the
                // load run.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load-1).ToString();
                    
                }
            }
            catch (Exception exc)
            {
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the process's current working directory.
            formresizer = new FormResizeInfo($@"{System.Environment.CurrentDirectory}\UI\Forms\Custom\ResourceProperty\DORBEFEN_ResourcePropertyForm.xml");
        }
    }
}
