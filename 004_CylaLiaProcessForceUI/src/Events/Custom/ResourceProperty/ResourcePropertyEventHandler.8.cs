/*
 * Handles UI events for the resource property form (form type "DORBEFEN_ResourceProp") in SAP
 * Business One. Most handlers create a resource property document through UdoFactoryClass, read
 * the form into it with LoadFromForm, change it, then write it back with LoadToForm. Resizing
 * relies on the formresizer layout loaded once in the constructor. A "Load" user data source
 * serves as a countdown that cancels upcoming matrix loads.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        public ResourcePropertyEventHandler()
        {
            // Builds the resize layout here so formresizer is ready before any resize event
            // arrives.
            InitializeFormResizeInfo();
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form f = itemEvent.CurrentForm;
            // Hidden forms are skipped; only a visible form is resized.
            if (f.Visible)
            {
                formresizer.Resize(ref f);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler claims only events whose FormTypeEx matches this form type.
            if (itemEvent.FormTypeEx == "DORBEFEN_ResourceProp")
                return true;

            return false;
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rscCodBox")
            {
                // After rscCodBox is validated, the form data goes through a new document and is
                // written back, so the form is redrawn from the document.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ud_ResourceProeprty) as IResourceProperty;
                doc.LoadFromForm(itemEvent.CurrentForm);
                doc.LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ud_ResourceProeprty) as IResourceProperty;
                doc.LoadFromForm(itemEvent.CurrentForm);
                doc.Words.SetCurrentLine(itemEvent.Row - 1);
                var word = doc.Words.U_WordCode;
                if (!string.IsNullOrEmpty(word))
                {
                    // The word form opens only when the clicked row holds a word code.
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", word), API.Core.ObjectTypes.ud_ResourceWord, false);
                }
                // The default link action is cancelled even when the row is empty and no form
                // opens.
                SetBubbleEvent(false);
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Returns early when the choose-from-list event carries no selection.
            if (itemEvent.CFL_Event.SelectedObjects is null)
                return;
            var data = itemEvent.CFL_Event;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                var doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ud_ResourceProeprty) as IResourceProperty;
                doc.LoadFromForm(itemEvent.CurrentForm);
                for (int i = 0; i < data.SelectedObjects.Rows.Count; i++)
                {
                    string value = data.SelectedObjects.GetValue("U_WordCode", i);
                    if (i == 0)
                        doc.Words.SetCurrentLine(data.Row - 1 + i);
                    else
                        doc.Words.Add();
                    doc.Words.U_WordCode = value;
                    // Switching from OK to update mode marks the form as changed, so the edited
                    // words can be saved.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                doc.LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The counter cancels one matrix load per positive value and decrements it, so "2"
                // blocks the next two loads. If the source is missing or not numeric, the empty
                // catch lets the load go ahead.
                var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch { }
        }
        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the current working directory, not the assembly
            // location.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");
        }
    }
}
