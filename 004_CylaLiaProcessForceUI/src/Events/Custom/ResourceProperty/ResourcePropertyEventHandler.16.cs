/*
 * Handles UI item events for the form type "DORBEFEN_ResourceProp" in the SAPbouiCOM client. It
 * resizes the form from an XML layout and refreshes the form through a resource property document
 * when the resource code box is validated. It opens the compound word form for a linked word row,
 * writes words picked from a choose-from-list into the words matrix, and cancels matrix loads
 * while a "Load" counter is positive. The validate, link and choose-from-list handlers each create
 * a fresh IResourceProperty document through UdoFactoryClass and fill it from the current form
 * with LoadFromForm, so no document state is kept between events.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {

        public ResourcePropertyEventHandler()
        {
            // The resizer is built here so it exists before any resize event reaches
            // OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // Resizing is done only for a visible form; hidden forms are left as they are.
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
            // Events from any other form type are not handled by this class.
            var result = itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";

            return result;
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "rscCodBox")
                {
                    // Reading the form into a new document and at once writing it back with
                    // LoadToForm rewrites the form from the document's view of the validated data.
                    IResourceProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                    (document as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    (document as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID=="wrdCodCol")
                {

                    IResourceProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                    (document as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    document.Words.SetCurrentLine(itemEvent.Row - 1);
                    string Code = document.Words.U_WordCode;
                    // With an empty word code no form opens, but the event is still cancelled
                    // below.
                    if (!string.IsNullOrEmpty(Code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", Code), ObjectTypes.CompoundWords, false);
                    }
                    // Cancelling the event stops the default link action, so only the form opened
                    // above appears.
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // When nothing was chosen the handler returns without touching the document.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;

                var cflEvent = itemEvent.CFL_Event;

                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    IResourceProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                    (document as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                    for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                    {
                        string Word = cflEvent.SelectedObjects.GetValue("U_WordCode", i);

                        if (i == 0) document.Words.SetCurrentLine(cflEvent.Row - 1 + i);
                        else document.Words.Add();

                        document.Words.U_WordCode = Word;
                        // Moving from OK to update mode marks the form as changed so the new words
                        // can be saved.
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE) itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    (document as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // If the "Load" value cannot be converted to an integer, the inner catch
                    // swallows the error and the load goes ahead.
                    int LoadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    // A count of 2 cancels two loads in turn, lowering it to 1 and then 0, after
                    // which loads proceed.
                    if (LoadCount > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (LoadCount - 1).ToString();
                    }
                }
                catch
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
            // The layout path is built from the process's current directory, so it depends on
            // where the application runs.
            formresizer = new FormResizeInfo(string.Concat(Environment.CurrentDirectory, @"\UI\Forms\Custom\ResourceProperty\DORBEFEN_ResourcePropertyForm.xml"));
        }
    }
}
