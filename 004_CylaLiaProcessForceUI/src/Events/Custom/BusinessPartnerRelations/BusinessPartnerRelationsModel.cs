/*
 * Backs a child form where the business partner relation lines of a parent document are edited in
 * a grid. The lines live in a child bean collection of the parent's UDO, and the grid shows a copy
 * of them in the data table "BusinessPartnerRels". Each public action first copies the grid's
 * table back into the lines (RefreshUDO), then changes the lines, then copies them back into the
 * table (BindDataTable). Grid rows are matched to lines through U_LineNum, not through position.
 * One empty line is kept at the end for input and is removed before the lines go back to the
 * parent form.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    public class BusinessPartnerRelationsModel<TUDOBean, TUDOChildBean> : IBusinessPartnerRelationsModel where TUDOBean : API.Core.IUDOBean
                                                                                                         where TUDOChildBean : API.Documents.BusinessPartnerRelations.IBusinessPartnerRelations
    {
        /// <summary>
        /// Form that opened this one; its unique ID is stored on the child form, and it receives
        /// the lines and the mode change.
        /// </summary>
        private readonly Form _parentForm;
        private Form _form;
        /// <summary>
        /// Name of the user data source on the parent form that holds this child form's unique ID.
        /// </summary>
        private string _childFrmID = "ChildFrmID";

        public BusinessPartnerRelationsModel(Form parentForm, ObjectTypes objectType, TUDOChildBean lines)
        {
            _parentForm = parentForm;
            ObjectType = objectType;
            // The lines must be a ChildBeans instance, since the parent UDO is read from its
            // MasterBean.
            Udo = (TUDOBean)(object)((ChildBeans)(object)lines).MasterBean;
            Lines = lines;
        }

        protected DataTable DataTable { get; set; }

        protected TUDOBean Udo { get; set; }

        protected TUDOChildBean Lines { get; set; }

        protected ObjectTypes ObjectType { get; set; }

        public string Initialize(List<string> udfSources = null, List<string> hideColumns = null)
        {
            try
            {
                _form = FormDispatcher.Dispatch("DORBEFEN_BusinessPartnerRel").LoadForm();
                // Gives the child form the parent's unique ID, so it can find the parent it
                // belongs to.
                _form.DataSources.UserDataSources.Item("ParentUID").Value = _parentForm.UniqueID;

                if (udfSources != null)
                {
                    Dictionary<string, string> map = new Dictionary<string, string>();
                    // Every UDF source is keyed to the grid item "iprBPRel".
                    udfSources.ForEach(udfSource => map.Add("iprBPRel", udfSource));
                    UDFInitializator.InitializeDataTableUserFields(Udo, ref _form, map);
                }

                var datasources = _parentForm.DataSources;
                var uds = datasources.UserDataSources;

                // Any failure from Add, such as when the parent already has this data source from
                // an earlier opening, is ignored, and the lookup below uses whichever one exists.
                try
                {
                    uds.Add(_childFrmID, BoDataType.dt_SHORT_TEXT, 250);
                }
                catch {}

                var childForm = uds.Item("ChildFrmID");
                // Records the child form's ID on the parent so that the parent can reach this
                // form.
                childForm.Value = _form.UniqueID;

                Memory.ReleaseComObject(datasources, uds, childForm);

                DataTable = _form.DataSources.DataTables.Item("BusinessPartnerRels");
                Grid grid = _form.Items.Item("iprBPRel").Specific as Grid;

                if (hideColumns != null && hideColumns.Any())
                {
                    hideColumns.ForEach(column => grid.Columns.Item(column).Visible = false);
                }

                grid.AutoResizeColumns();

                // As after each pick, the grid opens with one empty line for input (the first, where
                // there are no relations yet).
                if (Lines.All(businessPartners => !String.IsNullOrWhiteSpace(businessPartners.U_CardCode)))
                {
                    CreateBusinessPartnerRelation();
                }

                BindDataTable();
            }
            catch (Exception ex)
            {
                // A failed load leaves _form null, so the method returns null.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and on failure, so a form that did load is always shown and
                // unfrozen.
                if (_form != null)
                {
                    _form.Visible = true;
                    _form.Freeze(false);
                }
            }

            return _form != null ? _form.UniqueID : null;
        }

        public void Update()
        {
            try
            {
                // Pulls grid edits into the lines before they are checked.
                RefreshUDO();
                ValidateBusinessPartnerRelations();

                // Only OK mode is changed; add mode is left as it is.
                if (_parentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    _parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public void AddBusinessPartnerRelation()
        {
            try
            {
                RefreshUDO();
                CreateBusinessPartnerRelation();
                BindDataTable();
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public virtual void UpdateBusinessPartnerRelation(int row, List<string> cardCodes)
        {
            try
            {
                RefreshUDO();

                for (int i = 0; i < cardCodes.Count; i++)
                {
                    if (i == 0)
                    {
                        int u_lineNum = GetLineNumByRowNum(row);
                        Lines.First(line => line.U_LineNum == u_lineNum).U_CardCode = cardCodes[i];
                    }
                    else
                    {
                        (Lines.CurrentChild as IBusinessPartnerRelations).U_CardCode = cardCodes[i];
                    }

                    if (Lines.All(businessPartners => !String.IsNullOrWhiteSpace(businessPartners.U_CardCode)))
                    {
                        CreateBusinessPartnerRelation();
                    }
                }

                BindDataTable();
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        protected virtual void CreateBusinessPartnerRelation()
        {
            try
            {
                Lines.Add();
                // The new line takes the next line number, by which a picked row finds its line.
                (Lines.CurrentChild as IBusinessPartnerRelations).U_LineNum = Lines.Max(line => line.U_LineNum) + 1;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public void DeleteBusinessPartnerRelation(int row)
        {
            try
            {
                RefreshUDO();

                // GetPosByRowNum rethrows when no line matches, so nothing is deleted in that
                // case.
                Lines.DelRowAtPos(GetPosByRowNum(row));

                BindDataTable();
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public void ValidateBusinessPartnerRelations()
        {
            try
            {
                Lines.ToList().ForEach(col =>
                {
                    // Only filled rows with a to-date set are checked; a MinValue to-date counts
                    // as open-ended. The exception is caught below, so the error is shown and the
                    // empty lines are neither removed nor sent to the parent.
                    if (((ChildBeans)(object)col).IsRowFilled() &&
                        col.U_ToDate != DateTime.MinValue &&
                            col.U_FromDate > col.U_ToDate)
                    {
                        throw new Exception(String.Format(Translation.GetTranslatedMessage("DORBEFEN_BusinessPartnerRelations_InvalidDateRange"), col.U_FromDate, col.U_ToDate));
                    }
                });

                // The empty line kept for input is no relation, so it is not handed back to be saved.
                foreach (int pos in Lines.Where(line => String.IsNullOrWhiteSpace(line.U_CardCode)).Select(line => ((ChildBeans)(object)line).CurrentPos).OrderByDescending(pos => pos).ToList())
                {
                    // Positions are deleted from highest to lowest, so each deletion leaves the
                    // lower positions still pointing at their lines.
                    Lines.DelRowAtPos(pos);
                }
                ((object)Udo as UIUDOBean).LoadToForm(ConnectionHolder.Application.Forms.Item(_parentForm.UniqueID));
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        protected virtual void BindDataTable()
        {
            try
            {
                if (((UDOBean)(object)Udo).NewMechanism)
                {
                    // With NewMechanism, each line's CardName is looked up in OCRD by its CardCode
                    // before the copy, so the grid shows current names.
                    Lines.ToList().ForEach(col =>
                        ((ChildBeans)col).FieldDictionary["CardName"].Value =
                            MasterDataHelper.GetMasterDataSingleValue("", "OCRD", "CardName", "CardCode", col.U_CardCode));

                }
                DataTableDbDataSourceToolsDI.CopyToDataTable<IBusinessPartnerRelations>(DataTable, Lines);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        protected void RefreshUDO()
        {
            try
            {
                // Copies the grid's table into the lines; every action calls this first, so edits
                // typed into the grid are not lost when the table is rebuilt.
                DataTableDbDataSourceToolsDI.CopyDataTableToUDOChilds<IBusinessPartnerRelations>(DataTable, Lines);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        protected int GetLineNumByRowNum(int rowNum)
        {
            try
            {
                // The grid row is turned into a data table index, since the two can differ when
                // the grid is sorted or grouped.
                int index = (_form.Items.Item("iprBPRel").Specific as Grid).GetDataTableRowIndex(rowNum);
                dynamic value = DataTable.GetValue("U_LineNum", index);
                return value;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // Reached only after an error, so callers get line number 0.
            return 0;
        }

        protected int GetPosByRowNum(int rowNum)
        {
            try
            {
                int u_lineNum = GetLineNumByRowNum(rowNum);
                // CurrentPos of the line with the matching line number is the position DelRowAtPos
                // needs; the exception is rethrown so that callers do not act on a wrong position.
                return ((ChildBeans)(object)Lines.First(line => line.U_LineNum == u_lineNum)).CurrentPos;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw;
            }
            return 0;
        }
    }
}
