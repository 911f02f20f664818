/*
 * Handles item events for the resource property form: it resizes the form, refreshes it after the
 * resource code is validated, opens word code master data from a matrix link, writes chosen word
 * codes into the words matrix, and suppresses matrix loads while a counter is set. Most handlers
 * create an empty resource property document through the factory, load it from the form, change
 * it, and load it back into the form. The resize layout is read from an XML file when the handler
 * is constructed.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BOM;
using CylaLia.ProcessForce.API.Documents.Item;
using CylaLia.ProcessForce.API.Documents.Production;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Menu.Abstract;
using CylaLia.ProcessForce.API.UI.Menu.Custom;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;
using System;
using DocFactory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        public ResourcePropertyEventHandler() : base()
        {
            // OnFormResizeAfter uses the formresizer set here.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if(currentForm.Visible)
            {
                formresizer.Resize(ref currentForm);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of exactly this type reach this handler's overrides.
            return itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // After the resource code box is validated, the form's values are read into a fresh
            // resource property document and written straight back to the form.
            if (itemEvent.ItemUID == "rscCodBox")
            {
                var rscProperty = DocFactory.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (rscProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (rscProperty as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var rscProperty = DocFactory.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                (rscProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                rscProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                string wordCode = rscProperty.Words.U_WordCode;
                // If the row has no word code, nothing opens, but the event is still stopped
                // below.
                if(!string.IsNullOrEmpty(wordCode))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", API.Tools.ItemUtils.ItemDetails.GetWordCode(string.Empty, wordCode), API.Core.ObjectTypes.WordCode, false);
                }

                // The default link action for this column is cancelled whether or not a form was
                // opened.
                SetBubbleEvent(false);
            }
        }
        
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When nothing was selected, the form is left unchanged.
            if (itemEvent.CFL_Event.SelectedObjects == null)
                return;

            ChooseFromListEvent oCFLE = itemEvent.CFL_Event;
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                var resourceProperty = DocFactory.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (resourceProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                for (int i = 0; i < oCFLE.SelectedObjects.Rows.Count; i++)
                {
                    string value = oCFLE.SelectedObjects.GetValue("U_WordCode", i);
                    if (i == 0)
                        resourceProperty.Words.SetCurrentLine(oCFLE.Row - 1 + i);
                    else
                        resourceProperty.Words.Add();
                    resourceProperty.Words.U_WordCode = value;

                    // Changing a saved record switches the form to update mode so that the change
                    // can be saved.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                (resourceProperty as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;

            // A missing "Load" data source or a non-numeric value throws, is caught and ignored,
            // and the matrix load then proceeds.
            try
            {
                // "Load" counts the matrix loads still to suppress. A value of 2 blocks the next
                // two loads, stepping down to 1 and then 0.
                int i = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
                if (i > 0)
                {
                    SetBubbleEvent(false);
                    currentForm.DataSources.UserDataSources.Item("Load").Value = ((i - 1).ToString());
                }
            }
            catch (Exception) { }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the process's current working directory.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ResourceProperty\DORBEFEN_ResourcePropertyForm.xml");
        }
    }
}
