/*
 * Handles UI events for the resource property form. Each handler that touches data creates a new
 * resource property document from the factory, fills it from the current form, changes it if
 * needed, and writes it back to the form. The only state kept between events is the form resizer,
 * built in the constructor. A "Load" user data source acts as a counter that cancels matrix loads
 * while it stays positive.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using Convert = System.Convert;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        public ResourcePropertyEventHandler()
        {
            // The resizer must exist before any resize event reaches OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Hidden forms are skipped, so they are not resized.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        /// <summary>
        /// Limits this handler to events from the form type named in the attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rscCodBox")
            {
                // After the resource code is validated, the form is read into a document and
                // written straight back, so the form shows whatever the document derives from that
                // code.
                var resourceProperty =
                    CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfResourceProperty) as IResourceProperty;
                (resourceProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (resourceProperty as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var resourceProperty = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfResourceProperty) as IResourceProperty;
                (resourceProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                resourceProperty.Words.SetCurrentLine(itemEvent.Row - 1);
                string currentWord = resourceProperty.Words.U_WordCode;
                if (!string.IsNullOrEmpty(currentWord))
                {
                    FormOpener.OpenMasterDataForm(
                        "DORBEFEN_34",
                        ItemDetails.GetWordCode(string.Empty, currentWord),
                        ProcessForce.API.Core.ObjectTypes.pfWordCode,
                        false);
                }
                // Bubbling is cancelled even when the word code is empty, so the default link
                // action never runs for this column.
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.SelectedObjects != null)
            {
                var cfl = itemEvent.CFL_Event;
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
                {
                    var resourceProperty = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfResourceProperty) as IResourceProperty;
                    (resourceProperty as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                    {
                        string newWordCode = cfl.SelectedObjects.GetValue("U_WordCode", i);
                        if (i == 0)
                            resourceProperty.Words.SetCurrentLine(cfl.Row - 1 + i);
                        else
                            resourceProperty.Words.Add();
                        resourceProperty.Words.U_WordCode = newWordCode;
                        // Moving from OK to update mode marks the form as changed, so the new
                        // words can be saved.
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    (resourceProperty as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Each matrix load that arrives while the counter is positive is cancelled, and
                // the counter drops by one. A value of 2 blocks two loads. A missing data source
                // or a non-numeric value throws, the exception is ignored, and the load goes
                // ahead.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path depends on the process's current directory.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ResourceProperty\\DORBEFEN_ResourcePropertyForm.xml");
        }
    }
}
