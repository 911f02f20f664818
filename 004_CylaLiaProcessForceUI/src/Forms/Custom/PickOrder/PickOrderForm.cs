/*
 * Sets up the Pick Order form when it opens: it fills and configures its combos, its Copy From
 * button and its required-items matrix, then shows the form. It picks the default document series
 * and pre-fills the next document number and entry from it, and it preselects the employee linked
 * to the signed-in user. The form stays frozen for the whole setup and is unfrozen and shown in
 * the finally block. A short background thread then enforces a minimum size. If no series can be
 * loaded, the form is closed instead of shown.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.MainMenu;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Database.DataServices;
using CylaLia.ProcessForce.Models.Structures;
using CylaLia.Core.Models;
using CylaLia.Core.Service;
using CylaLia.ProcessForce.ModelResults;
using CylaLia.Core.Models.Queries;
using CylaLia.ProcessForce.UI.Events;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrder
{
    [LoadForm("DORBEFEN_PickOrder", "UI/Forms/Custom/PickOrder/DORBEFEN_PickOrderForm.xml", new string[] { "DORBEFEN_24" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForceLight)]
    partial class PickOrderForm : AbstractFormInitializer
    {
        public PickOrderForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Set only when the form has been closed for lack of series, so that the finally block
            // does not make a closed form visible or unfreeze it.
            bool locked = false;
            SAPbouiCOM.DataSource dataSources = form.DataSources;
            SAPbouiCOM.DBDataSources dbDataSources = dataSources.DBDataSources;
            SAPbouiCOM.DBDataSource dbDataSource = dbDataSources.Item("@DORBEFEN_OPOR");
            try
            {
                form.Freeze(true);
                Matrix requiredItemMatrix = form.Items.Item(Controls.RequiredItemsMatrix.UID).Specific;
                // Reads the EnbSgmnAct flag from CINF; exactly "Y" counts as enabled. The two
                // actual-cost columns are alternatives, so exactly one of them is hidden either
                // way.
                Boolean isCostSegmentLigthEnabled = QueryManager.ExecuteSimpleQuery<string>("", "CINF", "EnbSgmnAct").Equals("Y", StringComparison.InvariantCulture);
                if (isCostSegmentLigthEnabled)
                    requiredItemMatrix.Columns.Item(Controls.RequiredItemsMatrix.Columns.ActualCost1).Visible = false;
                else
                    requiredItemMatrix.Columns.Item(Controls.RequiredItemsMatrix.Columns.ActualCost2).Visible = false;
                form.ReportType = CylaLia.Core.UI.Tools.ReportTypeTools.GetReportType(String.Empty, form.TypeEx, "ProcessForce");

                ComboBox seriesComboBox = form.Items.Item(Controls.SeriesCombo).Specific as ComboBox;

                (form.Items.Item(Controls.Status).Specific as ComboBox).ExpandType = BoExpandType.et_DescriptionOnly;

                EditText docNumEdit = form.Items.Item(Controls.DocNum).Specific as EditText;
                EditText docEntryEdit = form.Items.Item(Controls.DocEntry).Specific as EditText;

                IPickOrder pickOrder = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PickOrder) as IPickOrder;
                UDFInitializator.InitializeUserFields(pickOrder, ref form);
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(pickOrder, ref form);
                // The series list depends on the mode the form opened in: view-mode series for a
                // form opened to browse, add-mode series otherwise.
                if (form.Mode == BoFormMode.fm_VIEW_MODE)
                    seriesComboBox.ValidValues.LoadSeries("DORBEFEN_PickOrder", BoSeriesMode.sf_View);
                else
                    seriesComboBox.ValidValues.LoadSeries("DORBEFEN_PickOrder", BoSeriesMode.sf_Add);

                // Each Copy From choice is stored under a CopyFrmTypes key, with a translated
                // caption as its description; only the description is shown.
                ButtonCombo copyFromButton = form.Items.Item("CpyFrom").Specific;
                copyFromButton.ExpandType = BoExpandType.et_DescriptionOnly;
                string value = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMOR");
                copyFromButton.ValidValues.Add(CopyFrmTypes.MOR, value);
                value = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMORItems");
                copyFromButton.ValidValues.Add(CopyFrmTypes.MORItems, value);
                value = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMOROperation");
                copyFromButton.ValidValues.Add(CopyFrmTypes.MOROperations, value);
                value = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMORRework");
                copyFromButton.ValidValues.Add(CopyFrmTypes.MORRework, value);
                value = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromPMMO");
                copyFromButton.ValidValues.Add(CopyFrmTypes.PMMO, value);
                value = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromPMMOMaterials");
                copyFromButton.ValidValues.Add(CopyFrmTypes.PMMOMaterials, value);

                seriesComboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                // An empty series list means no document can be numbered, so that case goes to the
                // else branch, which reports the error and closes the form.
                if (seriesComboBox.ValidValues.Count > 0)
                {
                    // Falls back to the first series when the default series is not in the list.
                    // For example, with values "10" and "23" and a default of 23, index 1 is
                    // selected.
                    int indexToBeSelected = 0;
                    var seriesToSelect = PickOrderHelper.GetDefaultSeries();
                    for (int i = 0; i < seriesComboBox.ValidValues.Count; i++)
                    {
                        if (seriesComboBox.ValidValues.Item(i).Value == seriesToSelect.ToString())
                        {
                            indexToBeSelected = i;
                            break;
                        }
                    }
                    seriesComboBox.Select(indexToBeSelected, SAPbouiCOM.BoSearchKey.psk_Index);
                    // The next number is taken for whichever series ended up selected, so it
                    // matches the combo even when the fallback was used.
                    docNumEdit.Value = PickOrderHelper.GetNextNumber(Convert.ToInt32(seriesComboBox.Selected.Value)).ToString();
                    docEntryEdit.Value = PickOrderHelper.GetNextDocEntry().ToString();
                    // Records that this form has not yet made its first switch of add-mode state,
                    // keyed by the form's UniqueID.
                    FirstSwitchOfAddModeState.Add(form.UniqueID, true);
                }
                else
                {
                    ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_NoSeriesAreAvailableError"));
                    form.Close();
                    // The return still runs the finally block, which releases the data-source COM
                    // objects but skips showing the closed form.
                    locked = true;
                    return;
                }

                int currentUserSignature = ConnectionHolder.GetCompany().UserSignature;
                int employeeCode = 0;

                ComboBox employeeComboBox = form.Items.Item("emplCbx").Specific as ComboBox;
                employeeComboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                // Key "0" with an empty description gives a "no employee" choice, and 0 is also
                // the value meaning that no employee matched the user.
                employeeComboBox.ValidValues.Add("0", "");

                QueryManager qM = new QueryManager();
                qM.SimpleTableName = "OHEM";
                qM.SetSimpleResultFields("empID", "firstName", "lastName", "userId");

                // Reads every employee row with no filter and walks the recordset by its record
                // count, advancing with MoveNext.
                using (CylaLia.Core.DI.Database.CTRecordset employeesRs = qM.ExecuteSimpleParameters(String.Empty))
                {
                    for (int i = 0; i < employeesRs.RecordCount; i++)
                    {
                        var empId = employeesRs.Fields.Item("empID").Value;
                        var firstName = employeesRs.Fields.Item("firstName").Value;
                        var lastName = employeesRs.Fields.Item("lastName").Value;
                        string empDisplay = (firstName + " " + lastName);

                        employeeComboBox.ValidValues.Add(empId, empDisplay);

                        // There is no break, so if several employees are linked to the current
                        // user, the last one read wins.
                        if (employeesRs.Fields.Item("userId").Value == currentUserSignature)
                            employeeCode = empId;
                        employeesRs.MoveNext();
                    }
                }

                // The employee is written into the header data source at row 0 only when a match
                // was found; otherwise the field keeps its existing value.
                if (employeeCode > 0)
                {
                    dbDataSource.SetValue("U_Employee", 0, employeeCode.ToString());
                }

                Matrix itemsMatrix = (Matrix)form.Items.Item(Controls.RequiredItemsMatrix.UID).Specific;
                Boolean enableBranches = CylaLia.Core.DI.Tools.ItemUtils.BrancheEnabled(string.Empty);
                // The branch column is hidden when branches are not enabled.
                if (!enableBranches)
                    itemsMatrix.Columns.Item("branch").Visible = false;

                itemsMatrix.CommonSetting.EnableArrowKey = true;

                // Lets the resizer registered for this form type update its layout from the
                // freshly loaded form.
                var itemEventWatcher = CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_PickOrder") as ApplicationItemEvent;
                itemEventWatcher.formresizer.UpdateFromOnLoad(form);

                // The resize runs on a separate thread after a 10 ms delay, so it happens after
                // this method has shown and unfrozen the form.
                new System.Threading.Thread(delegate ()
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        try
                        {
                            // Each dimension is raised to at least the original XML size. A form
                            // opened smaller in either direction grows in that direction, and a
                            // larger form keeps its size.
                            var formHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            var formWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                            form.Resize(formWidth, formHeight);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    catch { }
                }).Start();
            }
            catch (Exception er)
            {
                // Wraps any setup failure with a message naming the Pick Order form, keeping the
                // original exception as the inner one.
                throw new Exception("An error occurred while the Pick Order form was loading.", er);
            }
            finally
            {
                // The DataSources, DBDataSources and header DBDataSource COM objects are released
                // on every path, including the closed-form path.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSource, dbDataSources, dataSources);
                if (locked == false)
                {
                    form.Visible = true;
                    form.Freeze(false);
                }
            }
        }
        // Walks the form's items and stops at the first item whose UniqueID matches. It returns
        // false when there is no match or the form has no items.
        private bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            bool isObjectAlive = false;
            System.Collections.IEnumerator itemsEnum = form.Items.GetEnumerator();

            while (itemsEnum.MoveNext())
            {
                if (((SAPbouiCOM.Item)itemsEnum.Current).UniqueID == uniqueId)
                {
                    isObjectAlive = true;
                    break;
                }
            }
            return isObjectAlive;
        }

        // These keys identify the Copy From choices added in InitializeForm.
        internal class CopyFrmTypes
        {
            public const string MOR = "MOR";
            public const string MORItems = "MORItm";
            public const string MOROperations = "MOROpr";
            public const string MORRework = "MORRW";
            public const string PMMO = "PMMO";
            public const string PMMOMaterials = "PMMOMat";
        }

        // Item UIDs used to look up controls on the Pick Order form.
        internal class Controls
        {
            public const string SeriesCombo = "porSrsCbx";
            public const string Status = "porStCb";
            public const string DocNum = "porDNmBox";
            public const string DocEntry = "porDcEBox";

            /// <summary>
            /// The required-items matrix and the UIDs of its two actual-cost columns, one of which
            /// InitializeForm hides depending on the CINF flag.
            /// </summary>
            internal class RequiredItemsMatrix
            {
                public const string UID = "porRqIMtx";

                internal class Columns
                {
                    public const string ActualCost1 = "rqIAcCCol";
                    public const string ActualCost2 = "AcCo2Col";
                }
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }

            internal class DataTables
            {
                internal class Substitutes
                {
                    internal class Columns
                    {
                    }
                }
            }
        }
    }
}
