/*
 * Handles item events for the form whose type is "DORBEFEN_ResourceProp": resizing it from a
 * layout file, refreshing it after the code box is validated, opening word master data from a
 * matrix link, writing chosen word codes into matrix rows, and skipping matrix loads while a
 * "Load" counter is positive. Most handlers build a new resource property document, fill it from
 * the form, change it, and, where they change it, load it back, so the form itself is the only
 * shared state.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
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

        public ResourcePropertyEventHandler() => InitializeFormResizeInfo();
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Visible)
                formresizer.Resize(ref form);
        }
        /// <summary>
        /// Only events from forms of this type reach the handlers below.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var codBox = itemEvent.ItemUID;

            if (codBox == "rscCodBox")
            {
                // Reading the form into a new document and writing it straight back makes the form
                // show the values as the document holds them.
                IResourceProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (document as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (document as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }

        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                IResourceProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (document as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                ((IUDOChildBean)document.Words).SetCurrentLine(itemEvent.Row - 1);
                string wordCode = document.Words.U_WordCode;
                if (!string.IsNullOrEmpty(wordCode))
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", wordCode));
                // Default link handling is stopped for this column even when the word code is
                // empty and nothing opens.
                SetBubbleEvent(false);

            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.SelectedObjects == null)
                return;

            var cflEvent = itemEvent.CFL_Event;

            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                IResourceProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (document as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                {
                    string wordCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                    if (i == 0)
                        ((IUDOChildBean)document.Words).SetCurrentLine(cflEvent.Row - 1 + i);
                    else
                        ((IUDOChildBean)document.Words).Add();
                    document.Words.U_WordCode = wordCode;
                    // Changing data while in OK mode switches the form to update mode so the edit
                    // counts as a change.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                (document as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            var form = itemEvent.CurrentForm;
            try
            {
                // The "Load" value counts upcoming matrix loads to skip, decremented on each skip;
                // 2 skips the next two. A missing or non-numeric value throws, and the catch lets
                // the load go ahead.
                var currentCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (currentCounter > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (currentCounter - 1).ToString();
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the process's current directory.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");
        }
    }
}
