/*
 * Prepares the bin allocation form. It sets the up and down arrow pictures and fills the btnAlloc
 * button combo with eight allocation modes that have translated captions. It also switches five
 * quantity columns of mtxBins to manual totals. It then refreshes the form resizer and starts a
 * background thread that enlarges the form to at least its original XML size. Errors are
 * registered and displayed, and the form is always shown and unfrozen at the end. The nested
 * classes are empty containers.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Attributes;
using CylaLia.Core.UI.Forms.Helpers;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Resources.PickAndPack;
using CylaLia.ProcessForce.API.Services.Documents.UDO.ReceiptFromProduction;
using CylaLia.ProcessForce.UI.Forms.Helpers;
using System;
using System.Threading;
using SAPb = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation
{
    class PickOrderBinAllocationForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public PickOrderBinAllocationForm(SAPb.Application application)
            : base(application)
        {
        }

        /// <summary>
        /// The steps run in order inside one try block, so a failure at any step skips the ones
        /// after it, including the resize thread.
        /// </summary>
        public override void InitializeForm(SAPb.Form form)
        {
            try
            {
                (form.Items.Item("up").Specific as SAPb.PictureBox).Picture = "UP_TRIANGLE";
                (form.Items.Item("down").Specific as SAPb.PictureBox).Picture = "DOWN_TRIANGLE";

                // Each mode has a fixed key, such as "Remain" or "FIFO", plus a translated caption
                // as its description.
                SAPb.ButtonCombo btnCmb = (form.Items.Item("btnAlloc").Specific as SAPb.ButtonCombo);
                btnCmb.ValidValues.Add("Remain", Core.Translations.Translation.GetTranslatedMessage("Bin_Remaining"));
                btnCmb.ValidValues.Add("SingleChoice", Core.Translations.Translation.GetTranslatedMessage("Bin_SingleChoice"));
                btnCmb.ValidValues.Add("BinLocationCodeorder", Core.Translations.Translation.GetTranslatedMessage("Bin_BinLocationCodeOrder"));
                btnCmb.ValidValues.Add("AlternativeSortCodeOrder", Core.Translations.Translation.GetTranslatedMessage("Bin_AlternativeSortCodeOrder"));
                btnCmb.ValidValues.Add("DescendingQty", Core.Translations.Translation.GetTranslatedMessage("Bin_DescendingQty"));
                btnCmb.ValidValues.Add("AscendingQty", Core.Translations.Translation.GetTranslatedMessage("Bin_AscendingQty"));
                btnCmb.ValidValues.Add("FIFO", Core.Translations.Translation.GetTranslatedMessage("Bin_FIFO"));
                btnCmb.ValidValues.Add("LIFO", Core.Translations.Translation.GetTranslatedMessage("Bin_LIFO"));
                // With et_DescriptionOnly, the combo shows only the translated captions, not the
                // keys.
                btnCmb.ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                (form.Items.Item("mtxBins").Specific as SAPb.Matrix).Columns.Item("InWhs").ColumnSetting.SumType = SAPb.BoColumnSumType.bst_Manual;
                (form.Items.Item("mtxBins").Specific as SAPb.Matrix).Columns.Item("Available").ColumnSetting.SumType = SAPb.BoColumnSumType.bst_Manual;
                (form.Items.Item("mtxBins").Specific as SAPb.Matrix).Columns.Item("Alloc").ColumnSetting.SumType = SAPb.BoColumnSumType.bst_Manual;
                (form.Items.Item("mtxBins").Specific as SAPb.Matrix).Columns.Item("Commit").ColumnSetting.SumType = SAPb.BoColumnSumType.bst_Manual;
                (form.Items.Item("mtxBins").Specific as SAPb.Matrix).Columns.Item("ComOthPO").ColumnSetting.SumType = SAPb.BoColumnSumType.bst_Manual;

                // The event is looked up by FormType and cast with as. If it is not an
                // ApplicationItemEvent, the next line throws and the outer catch reports the
                // error.
                var appEvent = Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormType) as Core.UI.Events.ApplicationItemEvent;
                appEvent.formresizer.UpdateFromOnLoad(form);
                // After a 10 ms pause the thread clamps the form size to the original XML size.
                // For example, a 600x400 form with an original size of 800x500 is resized to
                // 800x500, while a 900x600 form keeps its size.
                Thread form_resize_thread = new Thread(delegate ()
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        var newHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var newWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(newWidth, newHeight);
                        form.Freeze(false);
                    }
                    catch (Exception e2)
                    {
                        // The unfreeze attempt swallows its own failure, so the first error is
                        // still the one reported.
                        try { form.Freeze(false); } catch (Exception) { }
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e2.Message, true, e2);
                    }

                });
                // The thread is not joined, so the finally block below can run before the resize
                // happens.
                form_resize_thread.Start();
            }
            catch (Exception e1)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e1.Message, true, e1);
            }
            finally
            {
                // Runs whether setup succeeded or failed.
                form.Visible = true;
                form.Freeze(false);
            }
        }


        /// <summary>
        /// These nested classes are empty groupings.
        /// </summary>
        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class DataTables
            {
            }
            internal class DbDataSources
            {
            }
            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class ContextMenu
        {
        }
    }
}
