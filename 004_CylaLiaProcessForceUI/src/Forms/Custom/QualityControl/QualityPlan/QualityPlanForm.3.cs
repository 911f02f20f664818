/*
 * Sets up a quality plan form whose form type, XML layout, single object code and two required
 * licence types are given by the LoadForm attribute. InitializeForm freezes the form and binds
 * user-defined fields taken from a newly created quality plan document. It then switches two
 * header combo boxes and two matrix columns to show descriptions only. Its finally block always
 * shows and unfreezes the form, even after an error, and each helper releases every COM object it
 * fetches.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using RequiredLicenceType = CylaLia.Core.Enums.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityPlan
{
    [LoadForm("DORBEFEN_QualityPlan", @"UI/Forms/Custom/QualityControl/QualityPlan/DORBEFEN_QualityPlanForm.xml", new string[] { "DORBEFEN_OQPL" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.QualityControl)]
    internal class QualityPlanForm : AbstractFormInitializer
    {
        public QualityPlanForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops redraws while fields and combo boxes change; the finally block
                // undoes it, so the form is never left frozen.
                form.Freeze(true);

                // The document serves only as the source of user-defined field definitions for the
                // next call and is not used again in this method.
                IQualityPlan qualityPlan = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityPlan);
                // The form is passed by ref, so the call may replace the reference that the later
                // steps and the finally block use.
                UDFInitializator.InitializeUserFields(qualityPlan, ref form);

                SetComboBoxes(form);

                SetMatrixComboBoxes(form);
            }
            catch (Exception ex)
            {
                // The error is logged and shown, and setup stops at the failing step, but the
                // finally block still displays the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Walks from form to items, item, matrix and columns to reach the two columns, keeping
        // each link in a local so it can be released.
        private void SetMatrixComboBoxes(SAPbouiCOM.Form form)
        {
            Items items = form.Items;
            Item item = items.Item("QPLinesMtx");
            Matrix matrix = item.Specific as Matrix;
            SAPbouiCOM.Columns columns = matrix.Columns;
            Column codeletter = columns.Item("CodeLetter");
            Column sample = columns.Item("Sample");
            try
            {
                // Description-only makes the cell show the description of the chosen valid value
                // instead of its stored value.
                codeletter.ExpandType = BoExpandType.et_DescriptionOnly;
                sample.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                // Released in reverse order of retrieval, innermost objects first.
                Memory.ReleaseComObject(sample, codeletter, columns, matrix, item, items);
            }
        }

        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            // Ids of the header combo boxes to switch; the list grows past its initial capacity of
            // one when the second id is added.
            List<string> ids = new List<string>(1);
            ids.Add("TypeCmb");
            ids.Add("InsSevCmb");

            SAPbouiCOM.Items items = form.Items;
            try
            {
                foreach (string id in ids)
                {
                    SAPbouiCOM.Item item = items.Item(id);
                    ComboBox cb = item.Specific as ComboBox;
                    try
                    {
                        cb.ExpandType = BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        // Each combo box and its item are released inside their own iteration, so
                        // references do not pile up across the loop.
                        Memory.ReleaseComObject(cb);
                        Memory.ReleaseComObject(item);
                    }
                }
                // The return still runs the outer finally, which releases the items collection.
                return;
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        #region UIDs

        // Empty nested classes that only group UID names by controls, matrix columns, context menu
        // items, data sources and choose-from lists.
        internal class Controls
        {
            internal class QualityPlanLines
            {
                internal class Columns
                {
                }
            }
        }

        internal class ContextMenuItems
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }

                internal class QualityPlanLines
                {
                }
            }
        }

        internal class ChooseFromLists
        {
        }

        #endregion UIDs
    }
//End of class
}
//End of namespace
