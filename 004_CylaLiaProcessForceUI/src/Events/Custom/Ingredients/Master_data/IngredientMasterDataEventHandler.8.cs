/*
 * Handles SAP Business One UI events for the ingredient master data form, which carries allergen,
 * classification, specification and certificate data. Most handlers follow one pattern: build an
 * empty ingredient bean through UdoFactoryClass, fill it from the form with LoadFromForm, change
 * one line, and write it back with LoadToForm. Certificates are kept apart from the bound bean and
 * handled by IngredientMasterDataFormHelper. They are saved before the clicked classification line
 * changes or the form is saved, reloaded for the selected classification, and cleared when a new
 * record loads. A "Load" user data source acts as a counter that suppresses that many matrix load
 * events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using CylaLia.Core.Helpers;
using PostSharp.Patterns.Diagnostics;
using static CylaLia.Core.Connection.ConnectionHolder;
using static CylaLia.ProcessForce.API.Documents.Ingredients.IAllergen;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    /// <summary>
    /// HandleEvent limits this handler to forms whose FormTypeEx is "DORBEFEN_IgdMasterData", the
    /// same type named in the attribute.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataEventHandler : ApplicationItemEvent
    {
        public IngredientMasterDataEventHandler()
        {
            // Item UIDs whose changes make OnValidateAfter reload the whole form from the bean, so
            // values that depend on them are refreshed.
            validatingControls = new List<string>();
            validatingControls.Add("tbxCode");
            validatingControls.Add("mtxAlg");
            validatingControls.Add("mtxClass");
            validatingControls.Add("mtxSpec");
        }     

        /// <summary>
        /// Switches folder and pane level when one of the three tabs is pressed: allergens 1,
        /// certificates 2, specifications 3.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {   
            try
            {
               if (itemEvent.ItemUID == "tabAllerg")
                {
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
                }

                if (itemEvent.ItemUID == "tabCer")
                {
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
                }

                if (itemEvent.ItemUID == "tabSpec")
                {
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 3, true);
                }

            }
            catch (Exception ex)
            {                
                // A bare throw rethrows with the original stack trace, so the base event
                // dispatcher sees the failure unchanged.
                throw;
            }
   
        }

        /// <summary>
        /// Runs before the default handling of a press, so it can act on form state before SAP
        /// changes it.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try {

                if(itemEvent.ItemUID == "lnkCat")
                {
                    Form form = itemEvent.CurrentForm;
                    // The bean is read from the form instead of the database, so an unsaved
                    // category value is still found.
                    IIngredientMasterData igd = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIMD);
                    (igd as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!string.IsNullOrEmpty(igd.U_Category))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", igd.IngredientCategory.Code, API.Core.ObjectTypes.DORBEFEN_OIGC);
                    }

                    
                }

                // Matrix rows are 1-based and the helper takes a 0-based index. Certificates of
                // the line being left are saved first, then those of the clicked line are loaded,
                // so edits are not lost when switching lines.
                if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row >= 1)
                {
                    IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                    IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                }


                
                // Item "1" is the form's main button. In add or update mode the certificates are
                // saved before the document itself, because they are not part of the bean's bound
                // data.
                if (itemEvent.ItemUID == "1")
                {

                    if (itemEvent.CurrentForm.Mode == 
                        BoFormMode.fm_UPDATE_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                    }

                }


            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Opens the linked master data form for an allergen or classification line, turning the
        /// code stored on the line into the code of the target record.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "mtxAlg" && itemEvent.ColUID == "colAlgCode")
                {
                    Form form = itemEvent.CurrentForm;
                    IIngredientMasterData igd = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIMD);
                    (igd as API.Core.UIUDOBean).LoadFromForm(form);
                    // Row - 1 turns the 1-based matrix row into the bean's 0-based line index.
                    igd.Allergens.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(igd.Allergens.U_AlgCode))
                    {
                        // The allergen line stores the allergen's U_AlgCode, while the form opener
                        // needs the record Code. GetByAlgCode loads the allergen so its Code can
                        // be passed on.
                        IAllergen allergen = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIAL) as IAllergen;
                        allergen.GetByAlgCode(igd.Allergens.U_AlgCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", allergen.Code, API.Core.ObjectTypes.DORBEFEN_OIAL);
                    }

                }

                // This branch reacts to any column of the classification matrix, not only a code
                // column.
                if (itemEvent.ItemUID == "mtxClass")
                {
                    Form form = itemEvent.CurrentForm;
                    IIngredientMasterData igd = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIMD);
                    (igd as API.Core.UIUDOBean).LoadFromForm(form);
                    igd.Classifications.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(igd.Classifications.U_ClassCode))
                    {   
                        //opening form, 87 = classification ObjectType
                        string code = MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OICS", "U_Code", igd.Classifications.U_ClassCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", code, API.Core.ObjectTypes.DORBEFEN_OICS);
                        // Stops SAP's own link handling, so only the form opened here appears.
                        this.SetBubbleEvent(false);

                    }


                }

            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Each pending count in the "Load" user data source cancels one matrix load and is then
        /// decremented. For example, "2" suppresses the next two loads and then becomes "0", after
        /// which loads go through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // If the "Load" source is missing or its value is not numeric, the exception is
                // swallowed and the load runs normally.
                try
                {
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if(load > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();

                    }
                }
                catch (Exception) { }

                
           
            }
            catch (Exception ex)
            {

                throw;
            }
        }


        /// <summary>
        /// Round-tripping the bean on validation lets the bean's own logic rewrite dependent
        /// fields. Freezing avoids repainting during the reload.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IIngredientMasterData igd = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIMD) as IIngredientMasterData;
                    try
                    {
                        form.Freeze(true);

                        (igd as API.Core.UIUDOBean).LoadFromForm(form);


                        (igd as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors from the refresh are shown and registered but not rethrown, so a
                        // failed refresh does not abort validation.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Unfreezing in finally keeps the form from being left frozen when
                        // LoadFromForm or LoadToForm throws.
                        form.Freeze(false);
                    }
                }

                // Called on every validate-after event, whichever item fired it.
                IngredientMasterDataFormHelper.AddNewCertificateLine(itemEvent.CurrentForm);



            }
            catch (Exception ex)
            {
                throw;
            }
        }


        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            catch (Exception ex)
            {
                
                throw;
            }

        }
        /// <summary>
        /// A newly loaded record must not show certificates left over from the previous record.
        /// </summary>
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                //clearing certificates
                IngredientMasterDataFormHelper.ClearCertificates(itemEvent.CurrentForm);
                
            }
            catch (Exception ex)
            {

                throw;
            }
        }


        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
               
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        /// <summary>
        /// SelectedObjects is null when nothing was chosen, so every branch is skipped. Each branch
        /// checks the list UID, writes the selection into the form or bean, and moves the form out
        /// of ok mode so the change can be saved.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                SAPbouiCOM.DataTable dtResult = chooseFromListEvent.SelectedObjects;
                if (dtResult != null)
                {
                    // Only the first selected row is used, and it is written directly to row 0 of
                    // the header data source rather than through the bean.
                    if(chooseFromListEvent.ChooseFromListUID == "CFL_IgdCategory")
                    {
                        string category = dtResult.GetValue("U_Code", 0).ToString();
                        if (!string.IsNullOrEmpty(category))
                        {
                            Form form = itemEvent.CurrentForm;
                            DBDataSource ds = form.DataSources.DBDataSources.Item("@DORBEFEN_OIMD");
                            ds.SetValue("U_Category", 0, category);

                            // Add mode is kept, because switching a new record to update mode
                            // would make the save try to update a record that does not exist yet.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    if (chooseFromListEvent.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                    {
                        string bpCode = dtResult.GetValue("CardCode", 0).ToString();
                        if (!string.IsNullOrEmpty(bpCode))
                        {
                            Form form = itemEvent.CurrentForm;
                            IIngredientMasterData igd = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIMD) as IIngredientMasterData;
                            (igd as API.Core.UIUDOBean).LoadFromForm(form);
                            // The chooser's Row gives the specification line, again shifted from
                            // 1-based to 0-based.
                            igd.Specifications.SetCurrentLine(chooseFromListEvent.Row - 1);
                            igd.Specifications.U_BPCode = bpCode;
                            (igd as API.Core.UIUDOBean).LoadToForm(form);


                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;

                        }
                    }



                    // Every selected allergen code is written to the current line, and Add is
                    // called after each one. All selections from one chooser are therefore applied
                    // in one pass before the form is reloaded.
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_AlgCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IIngredientMasterData igd = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIMD) as IIngredientMasterData;
                        (igd as API.Core.UIUDOBean).LoadFromForm(form);
                        igd.Allergens.SetCurrentLine(chooseFromListEvent.Row - 1);

                        
                        for (int i = 0; i < dtResult.Rows.Count; i++)
                        {
                            string algCode = dtResult.GetValue("U_Code", i).ToString();

                            igd.Allergens.U_AlgCode = algCode;
                            igd.Allergens.Add();
                        }


                        (igd as API.Core.UIUDOBean).LoadToForm(form);
                        if(form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    // A multi-select places the first code on the clicked line and later codes on
                    // the last line, adding a line when the target already has a code. For
                    // example, choosing A and B on an empty row 2 that is also the last row writes
                    // A to row 2, then adds a row and writes B to it.
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_ClassCode")
                    {
                        int count = dtResult.Rows.Count;

                        Form form = itemEvent.CurrentForm;
                        IIngredientMasterData igd = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIMD) as IIngredientMasterData;
                        (igd as API.Core.UIUDOBean).LoadFromForm(form);


                        //loop through all selected rows
                        for (int i = 0; i < count; i++)
                        {   //first iteration active row
                            if (i == 0)
                                igd.Classifications.SetCurrentLine(chooseFromListEvent.Row - 1);
                            else//later on last row - new row added due to data binding
                                igd.Classifications.SetCurrentLine(igd.Classifications.Count - 1);

                            string clsCode = dtResult.GetValue("U_Code", i);

                            // The duplicate check covers all lines, including ones filled earlier
                            // in this loop. A code already present is reported and skipped without
                            // adding a line.
                            if (igd.Classifications.Count(cls => cls.U_ClassCode == clsCode) > 0)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_IgdMstData_Class_Already_Added", clsCode);
                                continue;
                            }

                            //different affects, when first line empty, the added row is already new
                            if (!string.IsNullOrEmpty(igd.Classifications.U_ClassCode))
                                igd.Classifications.Add();

                            igd.Classifications.U_ClassCode = clsCode;
                        }

                        (igd as API.Core.UIUDOBean).LoadToForm(form);

                        // Certificates are reloaded for the clicked classification line after the
                        // matrix is rewritten.
                        IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                        

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    // The business partner name is looked up from OCRD by CardCode and stored with
                    // the code in the certificate data table.
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_CERT_BP_CODE")
                    {
                        string bpCode = dtResult.GetValue("CardCode", 0).ToString();
                        if (!string.IsNullOrEmpty(bpCode))
                        {
                            string bpName = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataSingleValue("", "OCRD", "CardName",
                                "CardCode", bpCode);

                       
                            DataTable certs = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                            // itemEvent.Row is used unchanged as the data table row index, unlike
                            // the matrix handlers above, which subtract one.
                            certs.SetValue("U_BPCode", itemEvent.Row, bpCode);
                            certs.SetValue("colBpName", itemEvent.Row, bpName);
                        }
                    }

                }

            }
            catch (Exception ex)
            {

                throw;
            }
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool hide = itemEvent.FormTypeEx == "DORBEFEN_IgdMasterData";
            return hide;
        }

        /// <summary>
        /// Double-clicking the attachment cell of the certificate grid picks a file, copies it into
        /// the company attachment folder and stores the new path on that row.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "U_Attachment")
                {
                    string attachmentPath = ConnectionHolder.Company.AttachMentPath;
                    // Without a configured attachment folder there is nowhere to copy to, so the
                    // handler reports it and stops.
                    if (string.IsNullOrEmpty(attachmentPath))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                        return;
                    }

                    string filename = FileDialog.ShowFileDialog();
                    if (!string.IsNullOrEmpty(filename))
                    {
                        // Only the file name is kept, so a file chosen from any folder lands
                        // directly in the attachment folder. For example, choosing "cert.pdf" from
                        // any directory gives attachmentPath joined with "cert.pdf".
                        string destPath = Path.Combine(attachmentPath, Path.GetFileName(filename));
                        // The overwrite flag replaces an existing attachment with the same name
                        // instead of failing.
                        File.Copy(filename, destPath, true);
                        IngredientMasterDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, destPath);

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
