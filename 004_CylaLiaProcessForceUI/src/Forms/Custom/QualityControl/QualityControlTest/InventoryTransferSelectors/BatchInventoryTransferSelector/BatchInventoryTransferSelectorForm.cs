/*
 * Sets up a selector form for batch inventory transfers that is loaded from an XML layout when its
 * licence types are present. InitializeForm freezes the form, turns on arrow-key navigation in the
 * matrix with item UID "BatDataMtx", and then makes the form visible. Errors during setup are
 * shown to the user rather than rethrown, and the finally block always shows and unfreezes the
 * form. The nested Controls and DataSources classes group item IDs by form section.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.InventoryTransferSelectors.BatchInventoryTransferSelector
{
    /// <summary>
    /// The attribute links this initializer to the form type ID and the XML file path, and passes
    /// the QualityControl and ProcessForce licence types.
    /// </summary>
    [LoadForm("DORBEFEN_QCTBatchInvTsr", "UI\\Forms\\Custom\\QualityControl\\QualityControlTest\\InventoryTransferSelectors\\DORBEFEN_BatchInventoryTransferSelector.xml", new[] { "DORBEFEN_QCTBatchInvTsr" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    internal class BatchInventoryTransferSelectorForm : AbstractFormInitializer
    {
        public BatchInventoryTransferSelectorForm(Application application) : base(application)
        {
        }
        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the client from redrawing while settings change; the finally
                // block always unfreezes the form, even after an error.
                form.Freeze(true);
                SetMatrixes(form);
            }
            catch (Exception e)
            {
                // The error is registered and displayed instead of rethrown, so a failed matrix
                // setup still leaves a usable, visible form.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Reads the matrix through the form's Items collection, sets EnableArrowKey on its
        // CommonSetting, and releases every COM wrapper it fetched.
        private void SetMatrixes(Form form)
        {
            var Items = form.Items;
            Item item = Items.Item(Controls.BatchData._);
            var batMtx = (item.Specific as Matrix);
            var batSetting = batMtx.CommonSetting;
            Item serItem = Items.Item(Controls.BatchData._);
            var serMtx = (item.Specific as Matrix);
            var serSetting = batMtx.CommonSetting;

            try
            {
                batSetting.EnableArrowKey = true;
                serSetting.EnableArrowKey = true;
            }
            finally
            {
                // Releasing in the finally block frees the UI API references even if setting a
                // property throws, with the setting and matrix released before the item and the
                // collection that produced them.
                Memory.ReleaseComObject(serSetting, serMtx, serItem);
                Memory.ReleaseComObject(batSetting, batMtx, item);
                Memory.ReleaseComObject(Items);
            }
        }

        // The nested classes act as a constant namespace that mirrors the form layout; only
        // BatchData holds an item UID.
        internal class Controls
        {
            internal class BatchData
            {
                public const string _ = "BatDataMtx";

                internal class Columns
                {
                }
            }

            internal class SerialData
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class BatchData
                {
                    internal class Columns
                    {
                    }
                }

                internal class SerialData
                {
                    internal class Columns
                    {
                    }
                }
            }

            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }
    }
}
