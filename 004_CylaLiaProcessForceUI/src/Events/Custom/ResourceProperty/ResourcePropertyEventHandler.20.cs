/*
 * Handles SAP Business One UI item events for forms whose FormTypeEx is "DORBEFEN_ResourceProp".
 * Most handlers follow one pattern: create an empty IResourceProperty document through
 * UdoFactoryClass, copy the form's current values into it with LoadFromForm, then read or change
 * its Words lines. Some handlers then write the document back with LoadToForm. The constructor
 * builds the resize layout in formresizer, which OnFormResizeAfter later uses. A "Load" user data
 * source serves as a counter that cancels matrix loads while it is positive.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// A contructor
        /// </summary>
        public ResourcePropertyEventHandler()
        {
            // Runs once per handler instance, so the resize layout exists before any resize event
            // reaches OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// An event reised on Form Resize
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                // Only visible forms are resized; a hidden form is left as it is.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool retVal = true;
            // This filter decides which events reach the handlers: only this form type returns
            // true, and every other form type returns false.
            retVal = (itemEvent.FormTypeEx == "DORBEFEN_ResourceProp");
            return retVal;
        }

        /// <summary>
        /// an event raised after item validation
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only validation of rscCodBox acts. The form is read into a fresh document and
                // written straight back, with no change made in between.
                if (itemEvent.ItemUID == "rscCodBox")
                {
                    IResourceProperty resourceProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ResourceProp) as IResourceProperty;
                    (resourceProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    (resourceProperty as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Invoked before link button is pressed within a matrix
        /// </summary>
        /// <param name="FormUID">Form unique ID</param>
        /// <param name="itemEvent">Event parameters</param>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {              
                    IResourceProperty resProp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ResourceProp) as IResourceProperty;
                    (resProp as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    resProp.Words.SetCurrentLine(itemEvent.Row - 1);

                    string code = resProp.Words.U_WordCode;
                    // An empty word code opens no form, but the link press is still cancelled
                    // below.
                    if (!string.IsNullOrEmpty(code))
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", code), ObjectTypes.DORBEFEN_WordDesc, false);

                    // Cancelling the bubble stops the default link handling for this column,
                    // whether or not a form was opened.
                    SetBubbleEvent(false);
                }          
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// an event raised after a choose from list event execution is finished
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Returns early when there is no selection, before any cast or document work.
            if (itemEvent.CFL_Event.SelectedObjects == null)
                return;

            try
            {
                ChooseFromListEvent CFL_Event = (ChooseFromListEvent)itemEvent.CFL_Event;
               
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    IResourceProperty resourceProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ResourceProp) as IResourceProperty;
                    (resourceProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                
                    for (int i = 0; i < CFL_Event.SelectedObjects.Rows.Count; i++)
                    {
                        string wordCode = CFL_Event.SelectedObjects.GetValue("U_WordCode", i);

                        if (i == 0)
                            resourceProperty.Words.SetCurrentLine(CFL_Event.Row - 1 + i);
                        else
                            resourceProperty.Words.Add();

                        resourceProperty.Words.U_WordCode = wordCode;

                        // A form in OK mode switches to update mode so the new codes count as
                        // changes; other modes are left unchanged.
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    (resourceProperty as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// an event raised before matrix database load execution starts
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                int load = 0;

                try
                {
                    // "Load" counts down cancelled loads. If it holds 2, this load is cancelled
                    // and 1 is stored, the next load is cancelled and 0 is stored, and the load
                    // after that proceeds. Any exception from reading or converting the value is
                    // swallowed, and the load is not cancelled.
                    load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = ((load - 1).ToString());
                    }
                }
                catch(Exception)
                {
                    
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// A method which intializes form resize functionality
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process's current directory, so the layout XML must
                // be found under UI\Forms\Custom\ResourceProperty there.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");
            }
            catch
            {
                throw;
            }
        }
    }
}
