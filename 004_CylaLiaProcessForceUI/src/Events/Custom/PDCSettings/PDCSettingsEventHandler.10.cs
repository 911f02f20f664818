/*
 * Handles item events for one form type: resizing it, enabling a resource code box from a schedule
 * combo, and keeping a task-list query and resource code in the form's data. Each value change
 * follows one path: an empty PDC settings document comes from the factory, LoadFromForm fills it
 * from the form, one or two fields are set, and LoadToForm writes it back. The query picker opens
 * in OnChooseFromListBefore, and its result arrives later in OnDataSelectionAfter, matched by
 * master form type. Every handler rethrows its failures.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    /// <summary>
    /// This Class contains Item Events for the PDC Settings Form
    /// </summary>
    [EnableEvent("DORBEFEN_PDCSettings")]
    internal class PDCSettingsEventHandler : ApplicationItemEvent
    {
        public PDCSettingsEventHandler()
        {
            // The resizer is built once per handler instance, so a missing or unreadable layout
            // file makes construction itself throw.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout path is relative to the process working directory, not to the
                // assembly location.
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
                var Form = itemEvent.CurrentForm;
                // Hidden forms are skipped, so resizing only runs against a form the user can see.
                if (Form.Visible)
                    formresizer.Resize(ref Form);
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
                // Only events whose form type matches this string reach the other overrides.
                return (itemEvent.FormTypeEx == "DORBEFEN_PDCSettings");
            }
            catch (Exception ex )
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "dftSchCbx")
                {
                    var Form = itemEvent.CurrentForm;
                    

                    var scheduleCombo = Form.Items.Item("dftSchCbx");
                    ComboBox Combo = scheduleCombo.Specific;
                    var rscCodeTxB = Form.Items.Item("rscCodeTxB");
                    // Only the value "R", after trimming padding, enables the resource code box;
                    // any other value, including blank, disables it.
                    if (Combo.Value.Trim() == "R")
                    {
                        rscCodeTxB.Enabled = true;
                    }
                    else
                    {
                        rscCodeTxB.Enabled = false;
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
                // A null Values list is ignored entirely, while an empty list means the user
                // cleared the selection and the task list is reset.
                if(evargs.MasterFormTypeEx== "DORBEFEN_PDCSettings" && evargs.Values!=null)
                {
                    bool deselect = false;
                    if (evargs.Values.Count == 0)
                        deselect = true;
                    try
                    {
                        var form = Core.Connection.ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                        // Moving from OK to update mode marks the form as changed so the new
                        // values can be saved; add or find modes are left as they are.
                        if(form.Mode==BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;

                        var schedule = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otPDCSettings) as API.Documents.PDCSettings.IPDCSettings;

                        (schedule as UIUDOBean).LoadFromForm(form);
                        if (deselect)
                        {
                            // A task list ID of -1 with an empty query name is the cleared state,
                            // used here and in OnValidateAfter.
                            schedule.U_TaskListID = -1;
                            schedule.QueryName = "";
                        }
                        else
                        {
                            // Only the first selected row is read, since the picker is opened with
                            // single selection; the keys are column names from the query set in
                            // OnChooseFromListBefore.
                            schedule.U_TaskListID = (int)evargs.Values.First().Value["IntrnalKey"];
                            schedule.QueryName = (string)evargs.Values.First().Value["QName"];
                        }   
                        (schedule as UIUDOBean).LoadToForm(form);
                    }
                    catch(Exception e)
                    {
                        // The new exception keeps the same message and carries the original as its
                        // inner exception.
                        throw new Exception(e.Message, e);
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
                   var CFLEvent = itemEvent.CFL_Event;
                if (CFLEvent.ChooseFromListUID == "IC")
                {
                   DataSelectorForm.Title =  Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                    // Returns three columns per saved query: category name, query name and
                    // internal key, joining each query to its category.
                    DataSelectorForm.DataTable = "select \"CatName\",\"QName\", t0.\"IntrnalKey\" \r\n            from ouqr t0\r\n            inner\r\n            join OQCN t1 on t0.\"QCategory\" = t1.\"CategoryId\"";
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.InfoMessage = String.Empty;
                    DataSelectorForm.FormUid = FormUID;
                    // Two captions cover the two visible columns; the grid flags below hide the
                    // third.
                    DataSelectorForm.GridCaptions = new string[] {Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"),
                                                                  Translation.GetTranslatedMessage("DORBEFEN_QRY_Name")};

                    // The internal key column is hidden in the grid but still comes back in the
                    // selected values read in OnDataSelectionAfter.
                    DataSelectorForm.GridVisibles =new bool[]{true,true,false};
                    DataSelectorForm.OpenForm(CFLEvent.ChooseFromListUID, itemEvent, true);
                    // Stopping the bubble keeps the standard choose-from-list window from opening
                    // in place of the custom selector.
                    this.SetBubbleEvent(false);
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
                // Runs only when the task list box was edited; clearing it resets the stored ID
                // and query name the same way as an empty selection.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "tsklst")
                {
                    var Text = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.EditText).Value;
                    if (string.IsNullOrEmpty(Text))
                    {
                        var schedule = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otPDCSettings) as API.Documents.PDCSettings.IPDCSettings;
                        (schedule as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                        schedule.U_TaskListID = -1;
                        schedule.QueryName = "";
                        (schedule as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                    }
                    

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
                var CFLEvent = itemEvent.CFL_Event;
                // Acts only for the resource code list and only when at least one row was picked.
                if (CFLEvent.SelectedObjects != null && CFLEvent.SelectedObjects.Rows.Count > 0 && CFLEvent.ChooseFromListUID == "CFL_ResCode")
                {
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                    var schedule = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otPDCSettings) as API.Documents.PDCSettings.IPDCSettings;

                    (schedule as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    try
                    {
                        // The value comes from the first selected row; if reading the column
                        // throws, the resource code is cleared.
                        schedule.U_RscCode = CFLEvent.SelectedObjects.GetValue("U_RscCode", 0);
                    }
                    catch
                    {
                        schedule.U_RscCode = string.Empty;
                    }
                        
                    (schedule as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
  
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
