/*
 * Prepares the bin allocation form after it loads. It sets the two picture boxes to built-in
 * triangle images, fills the allocation button combo with eight translated strategy entries, and
 * switches five quantity columns of the bins matrix to manual totals. It then updates the
 * registered form resizer and, on a separate thread, enlarges the form to at least its original
 * XML size. Errors are registered and shown, and the finally block makes the form visible and
 * unfrozen even when setup stops partway.
 */
#pragma warning disable
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using SAPbouiCOM;
using System.Threading;
using CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.BinAllocation;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.BinAllocation
{
    internal  class PickOrderBinAllocationForm : AbstractFormInitializer
    { 
        public PickOrderBinAllocationForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                var picBox = form.Items.Item("up").Specific as SAPbouiCOM.PictureBox;
                picBox.Picture = "UP_TRIANGLE";
                
                picBox = form.Items.Item("down").Specific as SAPbouiCOM.PictureBox;
                picBox.Picture = "DOWN_TRIANGLE";
                
                // The keys such as Remain or FIFO are the stored values of each entry, while the
                // translated messages are what the user sees, because ExpandType is set to
                // description only below.
                var AllocCombo = form.Items.Item("btnAlloc").Specific as SAPbouiCOM.ButtonCombo;
                AllocCombo.ValidValues.Add("Remain", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_Remaining"));
                AllocCombo.ValidValues.Add("SingleChoice", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_SingleChoice"));
                AllocCombo.ValidValues.Add("BinLocationCodeorder", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_BinLocationCodeOrder"));                
                AllocCombo.ValidValues.Add("AlternativeSortCodeOrder", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_AlternativeSortCodeOrder"));                            
                AllocCombo.ValidValues.Add("DescendingQty", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_DescendingQty"));                
                AllocCombo.ValidValues.Add("AscendingQty", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_AscendingQty"));                                
                AllocCombo.ValidValues.Add("FIFO", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_FIFO"));
                AllocCombo.ValidValues.Add("LIFO", CylaLia.Core.Translations.Translation.GetTranslatedMessage("Bin_LIFO"));
                AllocCombo.ExpandType = BoExpandType.et_DescriptionOnly;


                // Manual sum type turns off automatic totals for these five columns, so any totals
                // shown have to be written by code.
                var grd = (form.Items.Item("mtxBins").Specific as SAPbouiCOM.Matrix);
                grd.Columns.Item("InWhs").ColumnSetting.SumType = BoColumnSumType.bst_Manual;
                grd.Columns.Item("Available").ColumnSetting.SumType = BoColumnSumType.bst_Manual;
                grd.Columns.Item("Alloc").ColumnSetting.SumType = BoColumnSumType.bst_Manual;
                grd.Columns.Item("Commit").ColumnSetting.SumType = BoColumnSumType.bst_Manual;
                grd.Columns.Item("ComOthPO").ColumnSetting.SumType = BoColumnSumType.bst_Manual;
                
                (UIInitializator.ItemEventRegister.GetProperEvent(this.FormType) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
                // The resize runs on its own thread after a 10 ms sleep, so it happens apart from
                // this method, which does not wait for it.
                Thread myNewThread = new Thread(() =>
                {
                    try
                    {
                            System.Threading.Thread.Sleep(10);
                            form.Freeze(true);

                            // Each dimension is raised to at least the inherited original XML
                            // size: a form 300 high with an original height of 400 becomes 400,
                            // while one 500 high stays 500, so the form is never shrunk here.
                            int h1 = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            int w1 = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

                            form.Resize(w1, h1);

                            form.Freeze(false);
                    }
                    catch (Exception e)
                    {
                        // Unfreezing is tried first and its own failure is swallowed, so the form
                        // is not left frozen and the first exception is still the one reported.
                        try
                        {
                            form.Freeze(false);
                        }
                        catch (Exception)
                        {
                        }
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                });

                myNewThread.Start();

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex) ;
            }
            finally
            {
                // Runs whether setup succeeded or not, so after an early exception the form is
                // still shown with whatever was configured up to that point.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        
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
#pragma warning restore
