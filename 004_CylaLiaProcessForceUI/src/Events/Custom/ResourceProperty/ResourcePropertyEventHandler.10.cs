/*
 * Handles item events for forms of type "DORBEFEN_ResourceProp", resizing the form's layout and
 * keeping its resource-property data in step. Most handlers create an empty resource-property
 * document through the factory and fill it from the current form with LoadFromForm. They then
 * change it and write it back with LoadToForm, so the form itself carries the data from one event
 * to the next. A "Load" user data source works as a counter that blocks matrix loads.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    class ResourcePropertyEventHandler : ApplicationItemEvent
    {
        public ResourcePropertyEventHandler()
        {
            // The resizer must exist before any resize event arrives, because OnFormResizeAfter
            // uses formresizer without a null check.
            InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form f = itemEvent.CurrentForm;
            // Layout is only recalculated while the form is shown.
            if (f.Visible == true)
                formresizer.Resize(ref f);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ResourceProp";
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // After the code box is validated, the form's data is read into a document and written
            // straight back, so the form shows the document's view of its own values.
            if (itemEvent.ItemUID == "rscCodBox")
            {
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.resourceProperty) as IResourceProperty;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.resourceProperty) as IResourceProperty;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                document.Words.SetCurrentLine(itemEvent.Row - 1);

                var chosenSymbol = document.Words.U_WordCode;
                if (!string.IsNullOrEmpty(chosenSymbol))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetWordCode("", chosenSymbol));
                }
                // The default link action is cancelled even when the word code is empty, so no
                // form opens in that case.
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.SelectedObjects == null)
                return;

            var cfl = itemEvent.CFL_Event;

            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.resourceProperty) as IResourceProperty;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                {
                    var fieldValue = (string)cfl.SelectedObjects.GetValue("U_WordCode", i);
                    if (i == 0)
                    {
                        document.Words.SetCurrentLine(cfl.Row - 1 + i);
                    }
                    else
                        document.Words.Add();
                    document.Words.U_WordCode = fieldValue;
                    // Switching from OK to update mode marks the form as changed, so the new word
                    // codes can be saved.
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);

            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var f = itemEvent.CurrentForm;
            try
            {
                // With "Load" set to 2, the next two matrix loads are cancelled as the value drops
                // to 1 and then 0. A missing or non-numeric value throws, the exception is
                // swallowed, and the load goes ahead.
                var count = Convert.ToInt32(f.DataSources.UserDataSources.Item("Load").Value);
                if (count > 0)
                {
                    SetBubbleEvent(false);
                    f.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                }
            }
            catch (Exception)
            {

            }
        }


        public void InitializeFormResizeInfo()
        {
            // The path depends on the process's current working directory.
            string xmlformResizeInfo = Environment.CurrentDirectory + @"\UI\Forms\Custom\ResourceProperty\DORBEFEN_ResourcePropertyForm.xml";
            formresizer = new FormResizeInfo(xmlformResizeInfo);
        }
    }
}
