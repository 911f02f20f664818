/*
 * Sets up the pick receipt bin allocation form after it loads. InitializeForm freezes the form,
 * makes the total of the Alloc matrix column manual, sets the up and down arrow pictures and fills
 * the btnAlloc button combo with five translated allocation choices. It then updates the resizer
 * registered for FormType and starts a background thread that grows the form to at least its XML
 * size. Errors are registered and displayed, and the finally block shows and unfreezes the form on
 * both paths.
 */
using System;
using System.Threading;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using static CylaLia.Core.UI.UIInitializator;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations
{
    internal class PickReceiptBinAllocationsForm : AbstractFormInitializer
    {
        public PickReceiptBinAllocationsForm(Application application)
            : base(application)
        {
        }

        [PostSharp.Patterns.Diagnostics.Log(AttributeExclude = false)]
        public override void InitializeForm(Form form)
        {
            try
            {
                // The form is frozen first; the Alloc column then gets bst_Manual, so the client
                // does not compute that column's total itself.
                form.Freeze(true);
                ((form.Items.Item("mtxBins").Specific as Matrix).Columns.Item("Alloc").ColumnSetting as IColumnSetting).SumType = BoColumnSumType.bst_Manual;
                (form.Items.Item("up").Specific as PictureBox).Picture = "UP_TRIANGLE";
                (form.Items.Item("down").Specific as PictureBox).Picture = "DOWN_TRIANGLE";
                ButtonCombo btnAlloc = form.Items.Item("btnAlloc").Specific as ButtonCombo;
                // Each key stays fixed while its shown text comes from the translations, and with
                // et_DescriptionOnly the dropdown lists only those texts.
                btnAlloc.ValidValues.Add("Remain", Translation.GetTranslatedMessage("Bin_Remaining")); 
                btnAlloc.ValidValues.Add("DefaultBin", Translation.GetTranslatedMessage("Bin_DefaultBin"));
                btnAlloc.ValidValues.Add("LastBin", Translation.GetTranslatedMessage("Bin_LastBin"));
                btnAlloc.ValidValues.Add("CurrentBin", Translation.GetTranslatedMessage("Bin_CurrentBin"));
                btnAlloc.ValidValues.Add("CurrentAndHistorical", Translation.GetTranslatedMessage("Bin_CurrentAndHistorical"));
                // The as cast on the next line gives null if the registered event is not an
                // ApplicationItemEvent, and reading formresizer from null then throws into the
                // catch.
                btnAlloc.ExpandType = BoExpandType.et_DescriptionOnly; 
                (ItemEventRegister.GetProperEvent(FormType) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                // The 10 ms pause gives this method time to return, so the finally block can show
                // the form before the thread resizes it; the thread does not hold up
                // initialization.
                new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        // Width and height only grow: a form 300 high with an originalXmlHeight of
                        // 400 becomes 400 high.
                        var newHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var newWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(newWidth, newHeight);
                        form.Freeze(false);
                    }
                    catch
                    {
                        // Any failure, including one from Resize, is swallowed without being
                        // registered; a last unfreeze is attempted with its own errors ignored, so
                        // nothing escapes the thread.
                        try { form.Freeze(false); } catch { }
                    }
                }).Start();
            }

            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                // Returning from the catch still runs the finally, so the form becomes visible
                // even after a failed setup.
                return;
            }

            finally
            {
                // Here the form is shown before it is unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The nested classes here declare only parameterless constructors, and InitializeForm does
        /// not use them.
        /// </summary>
        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class DataTables
            {
                public DataTables()
                {
                }
            }

            internal class DbDataSources
            {
                public DbDataSources()
                {
                }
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
            }

        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        internal class ContextMenu
        {
            public ContextMenu()
            {
            }
        }



    }
}
