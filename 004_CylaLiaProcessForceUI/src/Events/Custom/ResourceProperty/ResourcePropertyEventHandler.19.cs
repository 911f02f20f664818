/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_ResourceProp, answering true in
 * HandleEvent only for that form type. Several handlers build an empty resource property document
 * from the factory, copy the form's current data into it with LoadFromForm, change or read it, and
 * some write it back with LoadToForm. The form stays the holder of the data between events. The
 * resizer built in the constructor from a layout file is shared state that the resize handler
 * relies on.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        public ResourcePropertyEventHandler()
        {
            // The resizer has to exist before any resize event arrives, so it is built once for
            // each handler instance here.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var Form = itemEvent.CurrentForm;
                // Only a visible form is resized; a hidden one is left as it is.
                if(Form.Visible)
                {
                    formresizer.Resize(ref Form);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Any other form type gives false.
                return itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // After the resource code field is validated, the form data is loaded into the
                // document and written straight back, so the form is redrawn from the document's
                // view of that data.
                if (itemEvent.ItemUID == "rscCodBox")
                {
                    var resProp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                    (resProp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    (resProp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if(itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    var resProp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                    (resProp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    resProp.Words.SetCurrentLine(itemEvent.Row - 1);
                    
                    var val = resProp.Words.U_WordCode;
                    // An empty word code opens nothing, but the click is still stopped below.
                    if(!String.IsNullOrEmpty(val))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", val));
                    }

                    // Stopping the event keeps the default link handling from running as well as
                    // the custom form opening.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // With no selection there is nothing to write, so the handler returns before
                // touching the form.
                if (itemEvent.CFL_Event.SelectedObjects == null) return;

                var cflEvent = itemEvent.CFL_Event;

                if(itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    var resProp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                    (resProp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                    {
                        string wrdCodVal = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                        if(i == 0)
                        {
                            resProp.Words.SetCurrentLine((cflEvent.Row - 1) + i);
                        }
                        else
                        {
                            resProp.Words.Add();
                        }

                        resProp.Words.U_WordCode = wrdCodVal;

                        // A form in OK mode is switched to update mode so the changed lines can be
                        // saved.
                        if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                            
                    }
                    (resProp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// SAP bug: skipping to the last record in UDO matrix causes to lose first 8 rows, because
        /// number of loaded records is treated as a virtual limit. Fixed by decrementing load number
        /// by one.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    // The user data source Load holds a count as text. If the source is missing or
                    // the value is not numeric, the inner catch swallows the error and the load
                    // goes ahead unchanged.
                    var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    // A count of 10 cancels this load and stores 9. At 0 or below, the event
                    // passes through untouched.
                    if (load > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is relative to the process's current directory, so it depends on
                // where the application was started; a failure here is rethrown out of the
                // constructor.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
