/*
 * Sets up the DORBEFEN_OQPL quality plan form when it opens. InitializeForm freezes the form, runs
 * the base initialisation and passes a new quality plan document to the user field initialiser. It
 * then switches the TypeCmb and InsSevCmb combo boxes, and the CodeLetter and Sample columns of
 * the QPLinesMtx matrix, to show descriptions only. Any exception is reported and registered
 * rather than rethrown, and the form is made visible and unfrozen whatever happens.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityPlan
{
    using System;
    using Memory = CylaLia.Core.DI.Tools.Memory;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents;
    using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
    using CylaLia.ProcessForce.API.Exceptions;
    using CylaLia.ProcessForce.API.UI.Tools;
    using SAPbouiCOM;
    using Tools = CylaLia.Core.UI.Tools;
    using Exceptions = CylaLia.Core.Exceptions;
    using PostSharp.Patterns.Diagnostics;
    using System.Collections.Generic;

    /// <summary>
    /// Registered for form UID DORBEFEN_OQPL; needs an SE licence and a Basic subscription.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm(XmlPath: "UI/Forms/Custom/QualityControl/QualityPlan/DORBEFEN_QualityPlanForm.xml", FormUID: new string[] { "DORBEFEN_OQPL" }, LicenceType: RequiredLicenceType.SE, SubscriptionType: RequiredLicenceType.Basic)]
    [Log]
    internal class QualityPlanForm : AbstractFormInitializer
    {
        public QualityPlanForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing suspends redraw while the steps below change the form. The finally
                // block always unfreezes it, so an error cannot leave the form frozen.
                form.Freeze(true);
                base.InitializeForm(form);
                // Runs after base.InitializeForm and before the combo setup, handing the form by
                // ref together with a freshly created quality plan document.
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityPlan), ref form);
                this.SetComboBoxes(form);
                this.SetMatrixComboBoxes(form);
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, so the caller sees a normal return and the
                // finally block still shows the form.
                Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // The matrix and both columns are looked up before the try, so a missing item or column
        // throws straight to InitializeForm's catch. Once they are found, every wrapper obtained
        // is passed to Memory.ReleaseComObject in the finally.
        private void SetMatrixComboBoxes(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("QPLinesMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns columns = matrix.Columns;
            Column clm_CodeLetter = columns.Item("CodeLetter");
            Column clm_Sample = columns.Item("Sample");

            try
            {
                clm_CodeLetter.ExpandType = BoExpandType.et_DescriptionOnly;
                clm_Sample.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                Memory.ReleaseComObject(clm_Sample, clm_CodeLetter, columns, matrix, item, items);
            }
        }

        // Loops over the two combo box IDs and sets each one to description-only display. Each
        // item and combo wrapper goes to Memory.ReleaseComObject before the next lookup, and the
        // shared Items collection goes only after the loop ends.
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            List<string> lists = new List<string>(1);
            lists.Add("TypeCmb");
            lists.Add("InsSevCmb");
            Items items = form.Items;
            try
            {
                foreach (string comboBoxUID in lists)
                {
                    Item item = items.Item(comboBoxUID);
                    ComboBox comboBox = item.Specific as ComboBox;
                    try
                    {
                        comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(comboBox);
                        Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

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
    }
}
