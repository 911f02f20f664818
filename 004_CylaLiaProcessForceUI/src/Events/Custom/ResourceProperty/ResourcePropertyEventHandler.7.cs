using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent(FormUIDs.DORBEFEN_ResourceProp)]
    class ResourcePropertyEventHandler:ApplicationItemEvent
    {

        public ResourcePropertyEventHandler()
        {
            this.InitializeFormResizeInfo();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (form.Visible)
                formresizer.Resize(ref form);

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == FormUIDs.DORBEFEN_ResourceProp;

        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == BoxIDs.rscCodBox)
            {
                // Reading the form into the document and writing it back refreshes every field
                // after the resource code changes.
                var rpr = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                (rpr as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                (rpr as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
            {
                var rpr = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;

                (rpr as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                // Matrix rows are 1-based while document lines are 0-based.
                rpr.Words.SetCurrentLine(itemEvent.Row - 1);
                var code = rpr.Words.U_WordCode;
                if (!String.IsNullOrEmpty(code))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_34", CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetWordCode("", code), API.Core.ObjectTypes.WordCode, false);
                }
                // Cancels the default link action so only the word master data form opens.
                SetBubbleEvent(false);
            }
        }


        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Closing the list without choosing anything gives no selected objects, so nothing is
            // filled.
            if (itemEvent.CFL_Event.SelectedObjects == null) return;
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            if (itemEvent.CFL_Event.ChooseFromListUID == ResourcePropertyCFLs.WordCode)
            {
                var rpr = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                (rpr as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                {
                    string code = cfl.SelectedObjects.GetValue("U_WordCode", i);

                    // The first selected word overwrites the clicked row (Row is 1-based, lines
                    // 0-based); every further selection appends a new line after it.
                    if (i == 0)
                        rpr.Words.SetCurrentLine(cfl.Row - 1 + i);
                    else
                        rpr.Words.Add();
                        rpr.Words.U_WordCode = code;
                    // Changing a line of a form in OK mode must switch it to update mode so the
                    // change can be saved.
                    if(itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }

                (rpr as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                

            }
        }

        /// <summary>
        /// The Load user data source counts grid reloads to skip: while it is above zero, each
        /// reload is suppressed and the counter drops by one. A value that cannot be parsed or a
        /// missing source leaves the reload to proceed.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item(UserDataSourceIDs.Load).Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item(UserDataSourceIDs.Load).Value = (load - 1).ToString();
                }
            }
            catch (Exception) { }
        }

        #region STORAGE VARIABLES
        /// <summary>
        /// The layout file path is built from the process working directory, so the add-on must run
        /// with its install folder as current directory.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            //prepare the xml file path
            string filepath = System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ResourceProperty\DORBEFEN_ResourcePropertyForm.xml";
            //register it in the FormResize dependency object the form resize element
            formresizer = new FormResizeInfo(filepath);
        }
        #endregion
    }
}
