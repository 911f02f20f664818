/*
 * Sets up the pick receipt bin allocation form. It gives the Alloc column of the bins matrix a
 * manual total and sets triangle images on the up and down picture boxes. It fills the btnAlloc
 * button combo with five allocation choices whose descriptions come from translation keys. The
 * form is then passed to the registered resizer, and a background thread widens it to at least its
 * XML size. Errors are registered and displayed, and the form is shown and unfrozen in every case.
 * Two small helpers read a grid column as an edit text column and set its linked object type.
 */
using CylaLia.Core.DI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Tables;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Configuration;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations
{
    internal partial class PickReceiptBinAllocationsForm : AbstractFormInitializer
    {
        public PickReceiptBinAllocationsForm(Application application) : base(application) { }


        internal class Controls
        {
            public Controls() { }
        }
        internal class DataSources
        {
            public DataSources() { }
            internal class DataTables
            {
                public DataTables() { }
            }
            internal class DbDataSources
            {
                public DbDataSources() { }
            }
            internal class UserDataSources
            {
                public UserDataSources() { }
                internal class Header
                {
                    public Header() { }
                }
            }
        }
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        internal class ContextMenu
        {
            public ContextMenu() { }
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                Matrix mtxBins = (Matrix)form.Items.Item("mtxBins").Specific;

                // With bst_Manual, the matrix does not add up the column itself; the total shows
                // only what is set through the column setting.
                mtxBins.Columns.Item("Alloc").ColumnSetting.SumType = BoColumnSumType.bst_Manual;

                PictureBox up = (PictureBox)form.Items.Item("up").Specific;
                PictureBox down = (PictureBox)form.Items.Item("down").Specific;
                up.Picture = "UP_TRIANGLE";
                down.Picture = "DOWN_TRIANGLE";

                ButtonCombo btnAlloc = (ButtonCombo)form.Items.Item("btnAlloc").Specific;
                // Each entry pairs a fixed value, which is what code reads back on selection, with
                // a translated description. The ExpandType line below lists only the descriptions.
                btnAlloc.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining"));
                btnAlloc.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
                btnAlloc.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
                btnAlloc.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
                btnAlloc.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
                btnAlloc.ExpandType = BoExpandType.et_DescriptionOnly;

               

                ((Core.UI.Events.ApplicationItemEvent)Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormType)).formresizer.UpdateFromOnLoad(form);
                // After 10 ms on a separate thread, width and height are raised to their XML
                // originals when smaller, so a form 400 wide with an original of 550 becomes 550.
                // The empty catch drops any error.
                var thr1 = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        int hh = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int ww = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(ww, hh);
                        form.Freeze(false);
                    }
                    catch { }
                });
                thr1.Start();
            }
            catch (Exception Ex)
            {
                // Any failure above stops the remaining setup; finally still shows and unfreezes
                // the form.
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }

        }

        private void PickReceiptBinAllocationsForm_KeyDownAfter(object sboObject, SBOItemEventArg pVal)
        {
            test++;
        }

        private void PickReceiptBinAllocationsForm_ClickAfter(object sboObject, SBOItemEventArg pVal)
        {
        }

        /// <summary>
        /// The cast uses as, so a column that is not an EditTextColumn yields null instead of
        /// throwing.
        /// </summary>
        private EditTextColumn GetGridColumnColumn(Grid grid, string columnId)
        {
            return grid.Columns.Item(columnId) as EditTextColumn;
        }

        /// <summary>
        /// Setting LinkedObjectType gives the column a link arrow for that object type; the column
        /// must not be null, which GetGridColumnColumn can return.
        /// </summary>
        private void SetColumnLinkedButton(EditTextColumn column, string linkedObject)
        {
            column.LinkedObjectType = linkedObject;
        }
    }
}
