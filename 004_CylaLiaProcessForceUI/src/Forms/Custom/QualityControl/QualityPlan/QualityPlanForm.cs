/*
 * Sets up the quality plan form when it opens. While the form is frozen, the method builds an OQPL
 * document through the factory and hands it, with the form, to the user-field initializer. It then
 * sets two header combo boxes and two columns of the lines matrix to show descriptions only. Every
 * COM wrapper fetched for this is passed to Memory.ReleaseComObject in a finally block. Whatever
 * fails, the form ends up visible and unfrozen, with only the steps before the failure applied.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI.Tools;
using SapBouiCOM = SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityPlan
{
	/// <summary>
	/// Registers the form under its type id and layout file, bound to the DORBEFEN_OQPL object, with
	/// both licences required.
	/// </summary>
	[LoadForm("DORBEFEN_QualityPlan",
        "UI/Forms/Custom/QualityControl/QualityPlan/DORBEFEN_QualityPlanForm.xml",
        new string[] { "DORBEFEN_OQPL" },
        RequiredLicenceType.ProcessForce,
        RequiredLicenceType.Basic)]
    internal class QualityPlanForm : AbstractFormInitializer
    {
        public QualityPlanForm(SapBouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SapBouiCOM.Form form)
        {
            try
            {
                // The form is frozen first so the field and combo changes do not repaint one by
                // one, and the finally block must undo it.
                form.Freeze(true);
                // The document is created with an empty string argument, and here it is only
                // passed to the user-field initializer below.
                IQualityPlan userDataSource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OQPL);
                // The form is passed by ref, so the initializer may replace the reference this
                // method goes on to use.
                UDFInitializator.InitializeUserFields(userDataSource, ref form);

                SetComboBoxes(form);
                SetMatrixComboBoxes(form);
            }
            catch (Exception e)
            {
                // An exception from any step above lands here and skips the steps after it; it is
                // registered and displayed, not rethrown.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // This runs on success and failure alike, so the form is shown and unfrozen in
                // both cases.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetMatrixComboBoxes(SapBouiCOM.Form form)
        {
            var items = form.Items;
            // Each wrapper fetched on the way to the CodeLetter and Sample columns is kept in its
            // own variable so it can be released later.
            var codeLetterInMatrix = items.Item("QPLinesMtx");
            var codeLetterMatrix = codeLetterInMatrix.Specific as SapBouiCOM.Matrix;
            var codeLetterColumns = codeLetterMatrix.Columns;
            var codeLetter = codeLetterColumns.Item("CodeLetter");
            var sample = codeLetterColumns.Item("Sample");

            try
            {
                codeLetter.ExpandType = SapBouiCOM.BoExpandType.et_DescriptionOnly;
                sample.ExpandType = SapBouiCOM.BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                // The wrappers are released innermost first, which is the reverse of the order
                // they were fetched in.
                Memory.ReleaseComObject(sample, codeLetter, codeLetterColumns, codeLetterMatrix, codeLetterInMatrix, items);
            }
        }

        private void SetComboBoxes(SapBouiCOM.Form form)
        {
            // These are the item ids of the header combo boxes to switch to description-only
            // display; adding an id here treats another combo the same way.
            var comboBoxes = new List<string>
                {
                    "TypeCmb",
                    "InsSevCmb",
                };

            var items = form.Items;
            try
            {
                foreach (var comboBox in comboBoxes)
                {
                    var item = items.Item(comboBox);
                    var comboBoxSpec = item.Specific as SapBouiCOM.ComboBox;
                    try
                    {
                        // et_DescriptionOnly makes the combo show each valid value's description
                        // instead of its code.
                        comboBoxSpec.ExpandType = SapBouiCOM.BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        // Each combo's wrappers are released inside the loop, before the next
                        // lookup, rather than all at the end.
                        Memory.ReleaseComObject(comboBoxSpec);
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
            public Controls()
            {
            }

            internal class QualityPlanLines
            {
                public QualityPlanLines()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        internal class ContextMenuItems
        {
                public ContextMenuItems()
                {
                }
        }

        internal class DataSources
        {
                public DataSources()
                {
                }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }

                internal class Header
                {
                        public Header()
                        {
                        }
                }

                internal class QualityPlanLines
                {
                        public QualityPlanLines()
                        {
                        }
                }
            }
        }

        internal class ChooseFromLists
        {
                public ChooseFromLists()
                {
                }
        }
    }
}
