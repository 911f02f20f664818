/*
 * Handles the UI events of the test protocol template form: opening linked master data from the
 * group link and the properties matrix, applying choose-from-list picks, reacting to combo changes
 * in the expression column, refreshing after validation, suppressing matrix loads, and resizing.
 * Most handlers follow one pattern. They create a template document through the UDO factory, copy
 * the form's current state into it with LoadFromForm, change header fields or the current
 * Properties line, and write it back with LoadToForm. Each handler takes the form from the event
 * and releases it as a COM object when done. HandleEvent limits the handler to forms whose type
 * matches the attribute's form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    /// <summary>
    /// The same form-type string is compared again in HandleEvent, so both must be changed
    /// together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEventAttribute("DORBEFEN_TestTempl")]
    class TestProtocolTemplateEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public TestProtocolTemplateEventHandler()
        {
            // Items listed here are the only ones whose changed validation makes OnValidateAfter
            // round-trip the document through the form.
            validatingControls = new System.Collections.Generic.List<string>(1);
            validatingControls.Add("codTbx");
            validatingControls.Add("tmpCodTbx");
            validatingControls.Add("tptGrCTbx");
            validatingControls.Add("tptPrpMtx");

            //resize
            InitializeFormResizeInfo();
            // The helper's DisableEventAfterResize flag is read in OnFormResizeAfter to skip
            // resize handling entirely.
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only the group link item is handled; presses on any other item keep their default
            // behaviour.
            if (itemEvent.ItemUID == "tptGrCLnk")
            {
                global::SAPbouiCOM.Form _form = itemEvent.CurrentForm;
                try
                {
                    // The document is filled from the form so the group code shown on screen, even
                    // if unsaved, is the one used for the lookup.
                    CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate selectedObject = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)API.Core.Factory.UdoFactoryClass.CreateDocument(typeof(CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate).GetItemCode(), CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplateObjectType);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)selectedObject).LoadFromForm(_form);

                    // Bubbling is cancelled before the lookup, so the default link action is
                    // suppressed even when no group is found or the query throws.
                    SetBubbleEvent(false);
                    // The named query GetObjectCode is passed the group table, the Code column to
                    // return, and U_GrpCode as the filter column with the template's group code as
                    // its value.
                    string templateGroupCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("GetObjectCode", "@DORBEFEN_OTCG", "Code", "U_GrpCode", selectedObject.U_GrpCode);
                    // An empty or null result means no matching group record, so nothing is
                    // opened.
                    if (!string.IsNullOrEmpty(templateGroupCode))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_52", templateGroupCode, CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplateGroupObjectType, false);
                    }
                }
                catch (System.Exception e)
                {
                    // Errors are registered rather than rethrown, so a failed lookup does not
                    // break event processing.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tptPrpMtx")
            {
                global::SAPbouiCOM.Form _form = itemEvent.CurrentForm;
                try
                {
                    CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate selectedObject = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)API.Core.Factory.UdoFactoryClass.CreateDocument(typeof(CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate).GetItemCode(), CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplateObjectType);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)selectedObject).LoadFromForm(_form);
                    selectedObject.Properties.SetCurrentLine(itemEvent.Row - 1);
                    // Only the property code and reference code columns open master data; links in
                    // other columns keep their default behaviour.
                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        SetBubbleEvent(false);
                        // The selected line's property code is matched against U_TestPrpCode in
                        // the property table to find that record's Code.
                        string propertyCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("GetObjectCode", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", selectedObject.Properties.U_PrpCode);
                        if (!string.IsNullOrEmpty(propertyCode))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_49", propertyCode, CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolPropertyObjectType, false);
                        }
                    }
                    else if (itemEvent.ColUID == "prpRfCCol")
                    {
                        SetBubbleEvent(false);
                        // The reference code is resolved the same way, matching U_WordCode in the
                        // word table.
                        string referenceCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("GetObjectCode", "@DORBEFEN_OWRD", "Code", "U_WordCode", selectedObject.Properties.U_RefCode);
                        if (!string.IsNullOrEmpty(referenceCode))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", referenceCode, CylaLia.ProcessForce.API.Core.ObjectTypes.ConstructionReferenceObjectType, false);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
                }
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            global::SAPbouiCOM.Form _form = itemEvent.CurrentForm;
            try
            {
                // The Load user data source acts as a countdown. With a value of 2, the next two
                // matrix loads are cancelled and the counter goes to 1 and then 0. After that,
                // loads proceed.
                int currentLoadType = System.Convert.ToInt32(_form.DataSources.UserDataSources.Item("Load").Value);
                if (currentLoadType > 0)
                {
                    SetBubbleEvent(false);
                    _form.DataSources.UserDataSources.Item("Load").Value = (currentLoadType - 1).ToString();
                }
            }
            catch (System.Exception) { }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
            }
        }
        
        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only combo changes in the expression column of the properties matrix are handled.
            if (itemEvent.ItemUID == "tptPrpMtx")
            {
                if (itemEvent.ColUID == "prpExpCol")
                {
                    global::SAPbouiCOM.Form _form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing prevents visible flicker while the document is loaded from and
                        // written back to the form. The finally block always unfreezes it.
                        _form.Freeze(true);
                        var testProtocolTemplate = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)API.Core.Factory.UdoFactoryClass.CreateDocument(typeof(CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate).GetItemCode(), CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplateObjectType);
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)testProtocolTemplate).LoadFromForm(_form);
                        testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                        // Changing the expression resets the upper range value of that line to
                        // zero before it is written back.
                        testProtocolTemplate.Properties.U_RangeValueTo = 0;
                        // Editability of the row's cells is set from the newly selected
                        // expression, using the matrix row number as it is and not the zero-based
                        // line index.
                        CylaLia.ProcessForce.UI.Events.Helpers.QualityControlTools.SetExpressionEditableState(_form, "tptPrpMtx", testProtocolTemplate.Properties.U_Expression, 8, itemEvent.Row);
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)testProtocolTemplate).LoadToForm(_form);
                    }
                    catch (global::System.Exception e)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        _form.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
                    }
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            global::SAPbouiCOM.Form _form = itemEvent.CurrentForm;
            // A refresh happens only when the value actually changed and the item is one of those
            // listed in the constructor. Otherwise the form is just released.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var obj = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(typeof(CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate).GetItemCode(), CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplateObjectType);
                try
                {
                    // Loading from and back to the form lets the document recompute dependent
                    // values and display them in one frozen update.
                    _form.Freeze(true);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)obj).LoadFromForm(_form);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)obj).LoadToForm(_form);
                }
                catch (System.Exception ex)
                {
                    // Refresh failures are both shown on the status bar and registered.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    _form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
                }
            }
            else
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            global::SAPbouiCOM.Form _form = itemEvent.CurrentForm;
            global::SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            global::SAPbouiCOM.DataTable dt = chooseFromListEvent.SelectedObjects;
            try
            {
                // A cancelled choose-from-list can leave no selection, so both a null table and
                // zero rows skip all processing.
                if (dt != null)
                {
                    var rows = dt.Rows;
                    try
                    {
                        if (rows.Count > 0)
                        {
                            if (chooseFromListEvent.ChooseFromListUID == "CFL_GroupCode")
                            {
                                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate testProtocolTemplate = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)API.Core.Factory.UdoFactoryClass.CreateDocument(typeof(CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate).GetItemCode(), CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplateObjectType);
                                ((CylaLia.ProcessForce.API.Core.UIUDOBean)testProtocolTemplate).LoadFromForm(_form);
                                // Only the first selected row is used for the group code and its
                                // display name.
                                testProtocolTemplate.U_GrpCode = (dt.GetValue("U_GrpCode", 0));
                                testProtocolTemplate.DS_TestProtocolGroupName = (dt.GetValue("U_GrpName", 0));
                                ((CylaLia.ProcessForce.API.Core.UIUDOBean)testProtocolTemplate).LoadToForm(_form);
                                // A record being added stays in add mode. An existing record is
                                // switched to update mode so the change can be saved.
                                if (_form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    _form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            else if (chooseFromListEvent.ChooseFromListUID == "CFL_PropertyCode")
                            {
                                var propertyRows = dt.Rows;
                                // Every selected property row is applied, and the document is
                                // reloaded from the form on each pass so earlier writes are kept.
                                for (int i = 0; i < propertyRows.Count; i++)
                                {
                                    var template = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)API.Core.Factory.UdoFactoryClass.CreateDocument(typeof(CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate).GetItemCode(), CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplateObjectType);
                                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)template).LoadFromForm(_form);
                                    template.Properties.SetCurrentLine(itemEvent.Row - 1);

                                    // The first selection fills the line the user clicked. Each
                                    // later selection writes to the last line of the Properties
                                    // collection as loaded from the form.
                                    if(i>0)
                                    {
                                        template.Properties.SetCurrentLine(template.Properties.Count-1);
                                    }
                                    else
                                    {
                                        template.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    }
                                    template.Properties.U_PrpCode = (dt.GetValue("U_TestPrpCode", i));                                        template.Properties.DS_PropertyTableCode = (dt.GetValue("Code", i));                                        template.Properties.DS_PropertyName = (dt.GetValue("U_TestPrpName", i));
                                    // The creation date is cast directly. A minimum DateTime or
                                    // the placeholder date literal is shown as an empty string,
                                    // and any other date as yyyy-MM-dd.
                                    var createDate = (System.DateTime)dt.GetValue("CreateDate", i);
                                    if (createDate == System.DateTime.MinValue || createDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                    {
                                        template.Properties.DS_CreateDate = "";
                                    }
                                    else
                                    {
                                        template.Properties.DS_CreateDate = createDate.ToString("yyyy-MM-dd");
                                    }
                                    // The update date is read as an object first because it may be
                                    // null. Null, minimum and placeholder values all become an
                                    // empty string.
                                    object updateDateRaw = dt.GetValue("UpdateDate", i);
                                    if (updateDateRaw == null)
                                    {
                                        template.Properties.DS_UpdateDate = "";
                                    }
                                    else
                                    {
                                        var updateDate = (System.DateTime)updateDateRaw;
                                        if (updateDate == System.DateTime.MinValue || updateDate.ToString("yyyy-MM-dd") == "1899-12-30")
                                        {
                                            template.Properties.DS_UpdateDate = "";
                                        }
                                        else
                                        {
                                            template.Properties.DS_UpdateDate = updateDate.ToString("yyyy-MM-dd");
                                        }
                                    }
                                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)template).LoadToForm(_form);
                                    if (_form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    {
                                        _form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                // The rows object fetched for the loop is released here,
                                // separately from the outer rows object released in the finally
                                // block below.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(propertyRows);
                            }
                            else if (chooseFromListEvent.ChooseFromListUID == "CFL_ReferenceCode")
                            {
                                var testProtocolTemplate = (CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate)API.Core.Factory.UdoFactoryClass.CreateDocument(typeof(CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate.ITestProtocolTemplate).GetItemCode(), CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolTemplateObjectType);
                                ((CylaLia.ProcessForce.API.Core.UIUDOBean)testProtocolTemplate).LoadFromForm(_form);
                                testProtocolTemplate.Properties.SetCurrentLine(itemEvent.Row - 1);
                                // Only the first selected row is used to fill the reference code,
                                // table code and name on the clicked line.
                                testProtocolTemplate.Properties.U_RefCode = (dt.GetValue("U_WordCode", 0));                                    testProtocolTemplate.Properties.DS_ReferenceTableCode = (dt.GetValue("Code", 0));                                    testProtocolTemplate.Properties.DS_ReferenceName = (dt.GetValue("U_WordName", 0));
                                ((CylaLia.ProcessForce.API.Core.UIUDOBean)testProtocolTemplate).LoadToForm(_form);
                                if (_form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    _form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                    }
                }

            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The data table, the choose-from-list event and the form are released in this
                // order even when processing fails.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseFromListEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
            }
        }
        
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // While the helper's flag is set, the whole resize pass is skipped, including
            // releasing nothing, because the form has not been taken yet.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }
            global::SAPbouiCOM.Form _form = itemEvent.CurrentForm;
            // The restore-adjust helper sees every resize, while layout resizing is applied only
            // to a visible form.
            formRestoreAdjHelper.OnFormResize(_form, ref itemEvent);
            if (_form.Visible)
            {
                formresizer.Resize(ref _form);
            }
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
        }

        public override void OnFormActivateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Activation is passed to the business partner relations form, which decides for
            // itself whether this form is a parent it tracks.
            CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_TestTempl";
        }

        public void InitializeFormResizeInfo()
        {
            // Resize layout is read from the form's XML definition, located relative to the
            // process's current directory.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI/Forms/Custom/QualityControl/TestProtocolTemplate/DORBEFEN_TestProtocolTemplateForm.xml");
        }
    }
}
