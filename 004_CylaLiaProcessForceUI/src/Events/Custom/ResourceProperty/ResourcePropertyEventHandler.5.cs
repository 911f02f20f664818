/*
 * Handles UI events for forms of type "DORBEFEN_ResourceProp". Each editing handler creates a
 * fresh resource property document from the factory, loads it from the current form, changes it
 * and writes it back, so the form itself is the only state kept between events. Resize information
 * is read from the form's XML layout at construction and applied after each resize while the form
 * is visible. A "Load" user data source serves as a countdown that cancels matrix load events.
 */
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Core.BusinessLogic.ResourceManagement;
using CylaLia.ProcessForce.API.Documents.Plan;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Exceptions.Base;
using CylaLia.ProcessForce.API.Open.Objects;
using CylaLia.ProcessForce.API.UI;
using Microsoft.CSharp.RuntimeBinder;
using System;

using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        public ResourcePropertyEventHandler()
        {
            // The resizer must exist before any resize event arrives, since OnFormResizeAfter uses
            // it without a null check.
            InitializeFormResizeInfo();
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Resizing is skipped for hidden forms.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception ex)
            {
               
                throw;
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for this form type, which decides whether the other handlers
                // receive the event.
                return itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";
            }
            catch (Exception ex)
            {
              
                throw;
            }

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // On validation of the resource code box, the document is loaded from the form
                // (passing true as the second argument) and written straight back, so the form
                // shows whatever the document derives from the new code.
                if (itemEvent.ItemUID == "rscCodBox")
                {
                    var resProp = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceProperty)
                        as IResourceProperty;
                    resProp
                        .LoadFromForm(itemEvent.CurrentForm, true);
                    resProp
                        .LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch (Exception ex)
            {
              
                throw;
            }

        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    var resProp = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceProperty)
                        as IResourceProperty;
                    resProp
                        .LoadFromForm(itemEvent.CurrentForm);
                    resProp.Words.SetCurrentLine(itemEvent.Row - 1);
                    var wordCode = resProp.Words.U_WordCode;
                    if (!String.IsNullOrEmpty(wordCode))
                    {
                        // The work center master data form is opened only when the clicked line
                        // has a word code.
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", API.Tools.ItemUtils.ItemDetails.GetWordCode("", wordCode), API.Core.ObjectTypes.WorkCenter, false);
                    }
                    // Cancels the default handling of the link click, so only the form opened
                    // above appears.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
              
                throw;
            }


        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.SelectedObjects != null)
                {
                    var cflEvent = itemEvent.CFL_Event;
                    if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                    {
                        var resProp = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceProperty)
                        as IResourceProperty;
                        resProp
                        .LoadFromForm(itemEvent.CurrentForm, true);
                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                          
                            string wrdCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                            {
                                resProp.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                            }
                            else
                            {
                                resProp.Words.Add();
                            }
                            resProp.Words.U_WordCode = wrdCode;
                            // A form in OK mode is moved to update mode so the new codes can be
                            // saved.
                            if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            {
                                itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                       
                        // The form is updated once, after all selected codes are on the document.
                        resProp
                        .LoadToForm(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception ex)
            {
              
                throw;
            }

        }

       
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // While the counter is positive, each matrix load is cancelled and the counter
                    // is lowered by one, so a value of 2 cancels the next two loads. If the data
                    // source is missing or its value is not a number, the exception is ignored and
                    // the load goes ahead.
                    int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCount > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                    }
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
               
                throw;
            }
        }



        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is built from the process's current working directory, so it
                // depends on where the program was started.
                formresizer = new FormResizeInfo(
                    Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");
            }
            catch (Exception ex)
            {
               
                throw;
            }
        }
    }
}
