/*
 * Prepares the bin allocation form when it opens. It sets the two arrow pictures and fills the
 * allocation method button combo with eight values, each with a translated caption. It switches
 * five quantity columns of the bins matrix to manual totals and passes the loaded layout to the
 * form resizer of the item event registered for this form type. A background thread then grows the
 * form back to at least its XML size. Errors go to the exception handler, and the finally block
 * always leaves the form visible and unfrozen.
 */
using CylaLia.Core.Attributes.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Forms.PickOrderSelector.BinAllocation;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation
{
    /// <summary>
    /// The Id attribute ties this initializer to the form type declared by
    /// PickOrderBinAllocationEvents, and the Xml attribute gives the name used for its XML
    /// definition.
    /// </summary>
    [CylaLia.Core.Attributes.UI.Forms.Id(PickOrderBinAllocationEvents.FormType)]
    [Xml(Name = "PickOrderBinAllocationForm")]
    internal class PickOrderBinAllocationForm :
        CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public PickOrderBinAllocationForm(SAPbouiCOM.Application application) : base(application)
        { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Form formX = form;

            try
            {
                (formX.Items.Item("up").
                    Specific as PictureBox).Picture = "UP_TRIANGLE";
                (formX.Items.Item("down").
                    Specific as PictureBox).Picture = "DOWN_TRIANGLE";

                // The ValidValues calls below assume "btnAlloc" is a ButtonCombo; any exception
                // raised while setting up the controls goes to the catch block and skips the rest
                // of the setup, but not the finally block.
                ButtonCombo BtnAllocMahtod = formX.Items.Item("btnAlloc").
                    Specific as ButtonCombo;

                // The first argument is the value the combo keeps when an option is chosen; the
                // second is the caption text, taken from the translation table under a "Bin_" key.
                BtnAllocMahtod.ValidValues.Add("Remain", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_Remaining"));
                BtnAllocMahtod.ValidValues.Add("SingleChoice", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_SingleChoice"));
                BtnAllocMahtod.ValidValues.Add("BinLocationCodeorder", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_BinLocationCodeOrder"));
                BtnAllocMahtod.ValidValues.Add("AlternativeSortCodeOrder", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_AlternativeSortCodeOrder"));
                BtnAllocMahtod.ValidValues.Add("DescendingQty", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_DescendingQty"));
                BtnAllocMahtod.ValidValues.Add("AscendingQty", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_AscendingQty"));
                BtnAllocMahtod.ValidValues.Add("FIFO", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_FIFO"));
                BtnAllocMahtod.ValidValues.Add("LIFO", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_LIFO"));
                // With et_DescriptionOnly the combo shows only the translated captions, not keys
                // such as "Remain" or "FIFO".
                BtnAllocMahtod.ExpandType = BoExpandType.et_DescriptionOnly;

                ((Matrix)formX.Items.Item("mtxBins").Specific).Columns.Item("InWhs").ColumnSetting.SumType = BoColumnSumType.bst_Manual;
                ((Matrix)formX.Items.Item("mtxBins").Specific).Columns.Item("Available").ColumnSetting.SumType = BoColumnSumType.bst_Manual;
                ((Matrix)formX.Items.Item("mtxBins").Specific).Columns.Item("Alloc").ColumnSetting.SumType = BoColumnSumType.bst_Manual;
                ((Matrix)formX.Items.Item("mtxBins").Specific).Columns.Item("Commit").ColumnSetting.SumType = BoColumnSumType.bst_Manual;
                ((Matrix)formX.Items.Item("mtxBins").Specific).Columns.Item("ComOthPO").ColumnSetting.SumType = BoColumnSumType.bst_Manual;

                ((ApplicationItemEvent)UIInitializator.ItemEventRegister.GetProperEvent(FormType)).formresizer.UpdateFromOnLoad(formX);

                // The 10 ms pause gives InitializeForm time to return and the finally block time
                // to show and unfreeze the form before the resize is applied.
                new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);

                        // Each size is raised to the original XML value when smaller and kept
                        // otherwise; with originalXmlHeight 400, a height of 350 becomes 400 and a
                        // height of 500 stays 500.
                        int Height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int Width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

                        form.Resize(Width, Height);
                        form.Freeze(false);
                    }
                    catch
                    {
                    }
                }
                ).Start();
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // This runs on success and on failure, so the user is always left with a visible,
                // unfrozen form.
                formX.Visible = true;
                formX.Freeze(false);
            }
        }

        /// <summary>
        /// This nested class and the ones below declare no members.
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
