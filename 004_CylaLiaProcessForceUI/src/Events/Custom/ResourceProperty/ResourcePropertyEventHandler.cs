/*
 * Handles UI item events for the form type "DORBEFEN_ResourceProp". It resizes that form from an
 * XML layout description and maintains the word lines of a resource property document. Each data
 * handler asks the factory for a fresh resource property document, fills it from the current form
 * with LoadFromForm, changes it and writes it back with LoadToForm, so the document's state lives
 * on the form between events. A "Load" user data source counts matrix loads that are still to be
 * suppressed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.Common;
using CylaLia.ProcessForce.UI.Events.Custom.JobOrderManagment.Managment;
using CylaLia.ProcessForce.UI.Events.Tools.Common;
using CylaLia.ProcessForce.UI.Events.Tools.UDObjects;
using System;



namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {

        public ResourcePropertyEventHandler()
        {
          
            InitializeFormResizeInfo();
        }


        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Hidden forms are skipped; the layout is applied only while the form is shown.
                if (form.Visible)
                   formresizer.Resize(ref form);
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
                // Matches on FormTypeEx, so events from any other form type return false.
                return (itemEvent.FormTypeEx == "DORBEFEN_ResourceProp");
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
                // Only the resource code box triggers this. The form is round-tripped through the
                // document with no edits here, so the form is refreshed with the document's view
                // of its values.
                if (itemEvent.ItemUID == "rscCodBox")
                {
                    var prop = UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ResourcePropertyObject) as IResourceProperty;
                    (prop as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    (prop as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);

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

                    IResourceProperty rscProp = UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ResourcePropertyObject) as IResourceProperty;
                    (rscProp as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    rscProp.Words.SetCurrentLine(itemEvent.Row - 1);
                    var value = rscProp.Words.U_WordCode;
                    // An empty word code opens nothing, but the event is still cancelled below.
                    if (!string.IsNullOrEmpty(value))
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", value), global::CylaLia.ProcessForce.API.Core.ObjectTypes.WordCodeObject, false);
                    // Stops the default link action, so only the word code form opened above is
                    // shown.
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
                // A selection with no objects, such as a closed list, changes nothing.
                if (itemEvent.CFL_Event.SelectedObjects == null) return;
                var cfl = itemEvent.CFL_Event;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    IResourceProperty rscProp = UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ResourcePropertyObject) as IResourceProperty;
                    (rscProp as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                    {
                        string wordCode = cfl.SelectedObjects.GetValue("U_WordCode", i);

                        if (i == 0)
                        {
                            // Here i is always 0, so the line is simply the clicked row minus one.
                            rscProp.Words.SetCurrentLine(cfl.Row - 1 + i);
                        }
                        else
                        {
                            rscProp.Words.Add();
                        }
                        rscProp.Words.U_WordCode = wordCode;
                        // An unchanged form is moved to update mode so the new word codes count as
                        // an edit; other modes are left as they are.
                        if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                    }
                    (rscProp as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);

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


                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                try
                {
                    // "Load" is a countdown: with a value of 2, the next two matrix loads are
                    // cancelled, lowering it to 1 and then 0. A missing or non-numeric value
                    // throws, is swallowed, and the load goes ahead.
                    int loadvalue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadvalue > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadvalue - 1).ToString();

                    }
                }
                catch (Exception Ex) { }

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
                // The layout file is resolved against the process's current working directory, not
                // the assembly location.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
