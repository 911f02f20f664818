/*
 * Handles item events for the form of type "DORBEFEN_ResourceProp": resizing it, refreshing it
 * after the resource code field is validated, opening the word master form from a matrix link,
 * writing chosen word codes into the words matrix, and skipping matrix loads while a counter is
 * positive. Most handlers follow one path: create an empty resource property document through the
 * factory, fill it from the form with LoadFromForm, change it, then write it back with LoadToForm.
 * The constructor reads the resize layout, which OnFormResizeAfter relies on.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyEventHandler : ApplicationItemEvent
    {

        public ResourcePropertyEventHandler()
        {
            // Sets formresizer, which OnFormResizeAfter calls on every resize of a visible form.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for this exact form type string, so other forms are ignored by
            // this handler.
            bool result = (itemEvent.FormTypeEx == "DORBEFEN_ResourceProp");
            return result;
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rscCodBox")
            {
                // The document is filled from the form and written straight back with no change in
                // between, so the form is redrawn from the data the document read after the
                // resource code changed.
                var currentResourceProperty = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ResourceProperty) as ProcessForce.API.Documents.ResourceProperty.IResourceProperty;
                (currentResourceProperty as ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (currentResourceProperty as ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
           
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var currentResourceProperty = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                (currentResourceProperty as ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                currentResourceProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                var key = currentResourceProperty.Words.U_WordCode;
                // With an empty word code no form opens, but the event is still stopped below.
                if (!string.IsNullOrEmpty(key))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemUtils.ItemDetails.GetWordCode(string.Empty, key), ProcessForce.API.Core.ObjectTypes.WordType, false);
                }
                // Stops the default link action whether or not a form was opened.
                this.SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A cancelled choice leaves SelectedObjects null, and then nothing is changed.
            if (itemEvent.CFL_Event.SelectedObjects != null)
            {
                ChooseFromListEvent val = itemEvent.CFL_Event;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    var currentResourceProperty = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                    (currentResourceProperty as ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    for (int i = 0; i < val.SelectedObjects.Rows.Count; i++)
                    {
                        string key = val.SelectedObjects.GetValue("U_WordCode", i);
                        if (i == 0)
                        {
                            currentResourceProperty.Words.SetCurrentLine(val.Row - 1 + i);
                        }
                        else
                        {
                            currentResourceProperty.Words.Add();
                        }
                        currentResourceProperty.Words.U_WordCode = key;
                        // Moving from OK to update mode marks the form as changed so the new lines
                        // can be saved.
                        if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    (currentResourceProperty as ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // If the "Load" source is missing or its value is not a number, the exception is
            // swallowed and the load goes ahead.
            try
            {
                // "Load" counts matrix loads still to skip; a value of 2 blocks the next two
                // loads, lowering the value by one each time.
                var loadCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadCounter > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
                }
            }
            catch (Exception) { }
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the layout file must sit
            // under UI\Forms there.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ResourceProperty\DORBEFEN_ResourcePropertyForm.xml");
        }
    }
}
