/*
 * Handles UI events for the PDC settings form of the SAP Business One client. HandleEvent claims
 * only events from the "DORBEFEN_PDCSettings" form type, and the other overrides react to its
 * resize, combo, validate and choose-from-list events. For the "IC" and "CFL_MltRsc" lists,
 * OnChooseFromListBefore cancels the standard list and opens the shared DataSelectorForm with a
 * query of its own. The chosen row comes back through OnDataSelectionAfter. Every value change
 * follows one round trip: a blank IPDCSettings document is filled from the form, one or two fields
 * are changed, and the document is written back to the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using QueryManager = CylaLia.Core.DI.Database.QueryManager;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    internal class PDCSettingsEventHandler : ApplicationItemEvent
    {
        public PDCSettingsEventHandler()
        {
            // Builds the resize layout in the constructor so that formresizer is set before the
            // first resize event reaches OnFormResizeAfter.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is built from Environment.CurrentDirectory, not from the
                // assembly location, so starting the process from another working directory makes
                // it point to a different file.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\PDCSettings\DORBEFEN_PDCSettingsForm.xml");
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
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;

                // Only visible forms are resized, so a resize event on a hidden form leaves its
                // layout as it is.
                if (frm.Visible)
                {
                    formresizer.Resize(ref frm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool isNoEvent;

            try
            {
                // Despite its name, isNoEvent is true exactly when the event's form type equals
                // "DORBEFEN_PDCSettings", and that value is returned.
                isNoEvent = (itemEvent.FormTypeEx == "DORBEFEN_PDCSettings");
            }
            catch (Exception ex)
            {
                throw;
            }

            return isNoEvent;
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "dftSchCbx")
                {
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    SAPbouiCOM.Item dftSchItem = frm.Items.Item("dftSchCbx");
                    SAPbouiCOM.ComboBox dftComb = dftSchItem.Specific;

                    SAPbouiCOM.Item rscItem = frm.Items.Item("rscCodeTxB");

                    // The value is trimmed before the check. Only "R" enables the resource code
                    // text box; any other value, including an empty one, disables it.
                    if (dftComb.Value.Trim() == "R")
                    {
                        rscItem.Enabled = true;
                    }
                    else
                    {
                        rscItem.Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Selections made for other master form types are ignored, and so are selections
                // whose Values is null.
                if (evargs.MasterFormTypeEx == "DORBEFEN_PDCSettings" && evargs.Values != null)
                {
                    switch (evargs.Type)
                    {
                        case "IC":
                            {
                                bool deselect = false;

                                // An empty selection clears the task list rather than being
                                // ignored, unlike the "CFL_MltRsc" case below.
                                if (evargs.Values.Count == 0)
                                {
                                    deselect = true;
                                }

                                try
                                {
                                    // The data-selection event carries no PItemEvent, so the form
                                    // is looked up by MasterFormUID. A form in OK mode is moved to
                                    // update mode so that it shows unsaved changes.
                                    SAPbouiCOM.Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                    if (frm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) { frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE; }

                                    // The document starts empty and takes every field from the
                                    // form. Writing it back therefore changes only the fields set
                                    // in between.
                                    IPDCSettings doc = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OPDCSettings) as IPDCSettings;

                                    (doc as API.Core.UIUDOBean).LoadFromForm(frm);

                                    if(deselect)
                                    {
                                        // A TaskListID of -1 together with an empty QueryName is
                                        // the same "no task list" state that OnValidateAfter
                                        // writes when the field is cleared.
                                        doc.U_TaskListID = -1;
                                        doc.QueryName = "";
                                    }
                                    else
                                    {
                                        // Only the first row is read, since the selector was
                                        // opened with MultipleSelection false. The keys
                                        // "IntrnalKey" and "QName" are column names from the "IC"
                                        // query in OnChooseFromListBefore, so renaming a column
                                        // there breaks this cast.
                                        doc.U_TaskListID = ((int)((KeyValuePair<int, Dictionary<string, object>>)evargs.Values.First()).Value["IntrnalKey"]);
                                        doc.QueryName = ((string)((KeyValuePair<int, Dictionary<string, object>>)evargs.Values.First()).Value["QName"]);
                                    }

                                    
                                    (doc as API.Core.UIUDOBean).LoadToForm(frm);


                                }
                                catch (Exception ex)
                                {
                                    // The inner exception is wrapped in a new exception that keeps
                                    // the same message.
                                    throw new Exception(ex.Message, ex);
                                }

                                break;
                            }
                        case "CFL_MltRsc":
                            {
                                // The form changes only when exactly one row is selected. Zero
                                // rows or several rows leave it untouched.
                                if(evargs.Values.Count == 1)
                                {
                                    try
                                    {
                                        SAPbouiCOM.Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                                        if (frm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) { frm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE; }

                                        IPDCSettings doc = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OPDCSettings) as IPDCSettings;

                                        (doc as API.Core.UIUDOBean).LoadFromForm(frm);

                                        // "Code" is the first column of the @CT_GR_OSVW query that
                                        // opens this list.
                                        doc.U_MultipleResourcesView = ((string)((KeyValuePair<int, Dictionary<string, object>>)evargs.Values.First()).Value["Code"]);

                                        (doc as API.Core.UIUDOBean).LoadToForm(frm);

                                    }
                                    catch (Exception ex)
                                    {
                                        throw new Exception(ex.Message, ex);
                                    }
                                }

                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // The ChooseFromListUID strings "IC" and "CFL_MltRsc" are also the Type values
                // that OnDataSelectionAfter switches on.
                switch (itemEvent.CFL_Event.ChooseFromListUID)
                {
                    case "IC":
                        DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                        // The query returns three columns: category name, query name and internal
                        // key. For example, a selected row yields a Values entry with "CatName",
                        // "QName" and "IntrnalKey".
                        DataSelectorForm.DataTable = @"select ""CatName"",""QName"", t0.""IntrnalKey"" 
                                        from ouqr t0
                                        inner
                                        join OQCN t1 on t0.""QCategory"" = t1.""CategoryId""";

                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = FormUID;

                        DataSelectorForm.GridCaptions = new string[] {
                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"),
                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QRY_Name"),
                        };
                        // The third flag hides IntrnalKey in the grid. The column must still be
                        // selected because OnDataSelectionAfter reads it.
                        DataSelectorForm.GridVisibles = new bool[]
                        {
                            true,
                            true,
                            false
                        };
                        DataSelectorForm.OpenForm(oCFLEvento.ChooseFromListUID, itemEvent, true);

                        // Stops the event from bubbling so that the standard choose-from-list does
                        // not open alongside the selector.
                        base.SetBubbleEvent(false);
                        break;
                    case "CFL_MltRsc":
                        try
                        {
                            DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                            string query = @"select ""Code"",""Name""
                                        from ""@CT_GR_OSVW"" ";

                            // The query is run once and the recordset is disposed at once, without
                            // being read. If Execute throws, for example because the table is
                            // missing, the catch below reports the translated "plugin not
                            // installed" message.
                            using(CylaLia.Core.DI.Database.CTRecordset rs = new QueryManager()
                            {
                                CommandText = query
                            }.Execute(""))
                            {

                            }

                            DataSelectorForm.DataTable = query;

                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = string.Empty;
                            DataSelectorForm.FormUid = FormUID;

                            DataSelectorForm.GridCaptions = new string[]
                            {
                                Core.Translations.Translation.GetTranslatedMessage("CodeColumnDescription"),
                                Core.Translations.Translation.GetTranslatedMessage("NameColumnDescription"),
                            };

                            // Two columns, Code and Name, are both visible here, so there is no
                            // hidden key column.
                            DataSelectorForm.GridVisibles = new bool[]
                            {
                            true,
                            true,
                            };
                            DataSelectorForm.OpenForm(oCFLEvento.ChooseFromListUID, itemEvent, true);

                            base.SetBubbleEvent(false);
                        }
                        catch (Exception ex)
                        {
                            // Bubbling is stopped even on failure, so neither the standard list
                            // nor the selector opens.
                            base.SetBubbleEvent(false);
                            throw new Exception($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MO360PluginNotInstalled")}, {ex.Message}", ex);
                        }

                        break;
                }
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
                // The reset runs only when the "tsklst" field was changed and is now empty. Typing
                // a non-empty value there does nothing in this handler.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "tsklst" && String.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.EditText).Value))
                {
                    IPDCSettings doc = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OPDCSettings) as IPDCSettings;

                    (doc as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    
                    doc.U_TaskListID = -1;
                    doc.QueryName = "";

                    (doc as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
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
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // Only "CFL_ResCode" with at least one selected row is handled here. "IC" and
                // "CFL_MltRsc" return through OnDataSelectionAfter instead.
                if(oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0 && oCFLEvento.ChooseFromListUID == "CFL_ResCode")
                {
                    if(itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) { itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE; }

                    IPDCSettings doc = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OPDCSettings) as IPDCSettings;
                    (doc as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    try
                    {
                        // Reads the U_RscCode column of the first selected row. Any exception
                        // here, such as a missing column or a failed cast, stores an empty string
                        // instead of stopping the update.
                        doc.U_RscCode = (string)oCFLEvento.SelectedObjects.GetValue(@"U_RscCode", 0);
                    }
                    catch
                    {
                        doc.U_RscCode = string.Empty;
                    }
                    (doc as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
