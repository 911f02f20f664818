/*
 * Handles item events for forms of type "DORBEFEN_ResourceProp", covering resize, validation,
 * matrix link presses, choose-from-list picks and matrix loads. The validate, link and pick
 * handlers share one pattern: create an IResourceProperty document from the factory and fill it
 * from the current form. The validate and pick handlers then write it back to the form, with the
 * pick handler changing it first. Resizing uses formresizer, which the constructor builds from a
 * form XML file before any event arrives. SetBubbleEvent(false) cancels the standard handling of
 * link presses and of counted-down matrix loads.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    using System;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Documents.ResourceProperty;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        public ResourcePropertyEventHandler()
        {
            // formresizer must exist before OnFormResizeAfter runs, since that handler calls
            // Resize on it.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Resizing is skipped while the form is hidden.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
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
                // Only this form type is routed to the handler; any other FormTypeEx returns
                // false.
                bool Result = (itemEvent.FormTypeEx == "DORBEFEN_ResourceProp");

                return Result;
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
                // After the resource code box validates, the form is reloaded from a document
                // built from its own current values.
                if (itemEvent.ItemUID == "rscCodBox")
                {
                    IResourceProperty doc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourcePrpoerty) as IResourceProperty;
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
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
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    IResourceProperty doc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourcePrpoerty) as IResourceProperty;
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    doc.Words.SetCurrentLine(itemEvent.Row - 1);
                    string key = doc.Words.U_WordCode;
                    // With an empty word code nothing opens, but the link event is still cancelled
                    // below.
                    if (!string.IsNullOrEmpty(key))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", key), CylaLia.ProcessForce.API.Core.ObjectTypes.RM_Word, false);
                    }
                    // Cancels the default link action, so only the form opened above appears.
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
                // Without selected objects there is nothing to copy into the document.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                {
                    return;
                }

                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                switch (itemEvent.CFL_Event.ChooseFromListUID)
                {
                    case "CFL_WordCode":
                        IResourceProperty doc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ResourcePrpoerty) as IResourceProperty;
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            string wordCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                            {
                                doc.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                            }
                            else
                            {
                                doc.Words.Add();
                            }
                            doc.Words.U_WordCode = wordCode;
                            // Moving from OK to update mode marks the form as changed, so the new
                            // codes can be saved.
                            if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);

                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // If the "Load" data source is missing or not numeric, the error is swallowed and
                // the load goes ahead.
                try
                {
                    // "Load" counts how many matrix loads to block, and each blocked load lowers
                    // it by one. A value of 2 blocks the next two loads, then lets them pass.
                    int remainingToLoad = Convert.ToInt32((form.DataSources.UserDataSources.Item("Load").Value));
                    if (remainingToLoad > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (remainingToLoad - 1).ToString();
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
                // The path is built from the current working directory, so the form XML must sit
                // under UI\Forms\Custom\ResourceProperty relative to it.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ResourceProperty\DORBEFEN_ResourcePropertyForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
