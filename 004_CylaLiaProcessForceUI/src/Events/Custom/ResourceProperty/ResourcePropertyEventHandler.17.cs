/*
 * Handles item events for the resource property form. Resize events resize the visible form from a
 * layout file. The other handlers share one pattern: build a resource property document from the
 * factory, load the current form into it, change it, and load it back to the form. The handlers
 * react to validating the resource code, clicking word links, picking word codes from a list, and
 * a "Load" counter that can skip matrix loads.
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Tools.ItemUtils;
    using CylaLia.ProcessForce.API.UI;
    using SAPbouiCOM;
    using Form = SAPbouiCOM.Form;

    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Builds the resize info here so formresizer is set before any resize event arrives.
        /// </summary>
        public ResourcePropertyEventHandler() : base()
        {
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (form.Visible)
            {
                // Hidden forms are skipped.
                formresizer.Resize(ref form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from this form type reach the overrides below.
            return itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rscCodBox")
            {
                // Reads the form into a fresh document and writes it straight back, so whatever
                // loading does shows up on the form.
                var resPropUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Form) as API.Documents.ResourceProperty.IResourceProperty;
                (resPropUdo as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (resPropUdo as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);

            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var resPropUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Form) as API.Documents.ResourceProperty.IResourceProperty;
                (resPropUdo as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                resPropUdo.Words.SetCurrentLine(itemEvent.Row - 1);

                string wordCode = resPropUdo.Words.U_WordCode;
                if (!string.IsNullOrEmpty(wordCode))
                {
                    // The link opens the word definition form only when the row has a code.
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", ItemDetails.GetWordCode("", wordCode), API.Core.ObjectTypes.WordDefinition);
                }
                // Cancels the default link action even when no code was found.
                SetBubbleEvent(false);

            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.SelectedObjects != null)
            {
                ChooseFromListEvent event_info = itemEvent.CFL_Event;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    var resPropUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Form) as API.Documents.ResourceProperty.IResourceProperty;
                    (resPropUdo as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    for (var i = 0; i < event_info.SelectedObjects.Rows.Count; i++)
                    {
                        dynamic WordCode = event_info.SelectedObjects.GetValue("U_WordCode", i);

                        if (i == 0)
                            resPropUdo.Words.SetCurrentLine(event_info.Row - 1 + i);
                        else
                            resPropUdo.Words.Add();

                        resPropUdo.Words.U_WordCode = WordCode;
                        // Moving from OK to update mode makes the form treat the new codes as
                        // unsaved changes.
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }


                    (resPropUdo as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);


                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Each positive "Load" value cancels one matrix load and counts down. A value of 2
                // skips two loads, and the third goes ahead. A missing source or a non-numeric
                // value is swallowed, and the load proceeds.
                int loadIteration = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadIteration > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadIteration - 1).ToString();
                }
            }
            catch (Exception) { }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path is built from the process's current directory, not the assembly
            // location.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");
        }
    }
}
