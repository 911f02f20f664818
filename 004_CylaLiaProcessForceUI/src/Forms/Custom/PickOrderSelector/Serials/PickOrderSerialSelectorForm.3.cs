/*
 * Sets up the serial selector form. It loads the copy-arrow pictures from files under the current
 * directory and adds yellow arrows to columns of the items and serial grids. It adds one read-only
 * column to the dtSerials table and the grdSerials grid for each user-defined field of OSRN. It
 * also fills the AutoSelect combo through the serial event handler, sets the pane, the matrix UID
 * and the context-menu flag, and starts the same minimum-size resize thread. COM objects used
 * along the way are released explicitly. Errors go to the status bar and the error register, and
 * the form is always unfrozen and shown.
 */
using CylaLia.ProcessForce.UI.Forms.Helpers;
using SAPb = SAPbouiCOM;
using System;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Events.Standard;
using CylaLia.Core.DI.Setup.UDO;
using System.Runtime.InteropServices;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Serials
{
    partial class PickOrderSerialSelectorForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public PickOrderSerialSelectorForm(SAPb.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPb.Form form)
        {
            try
            {
                // The form stays frozen while it is rebuilt, and the finally block unfreezes it.
                form.Freeze(freeze: true);

                // The paths are built from the process's current directory, so the bitmaps must
                // sit under UI\Images relative to it.
                string leftpic = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\left.bmp");
                string rightpic = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\right.bmp");

                (form.Items.Item("btnCpyRght").Specific as global::SAPbouiCOM.PictureBox).Picture = rightpic;
                (form.Items.Item("btnCpyLeft").Specific as global::SAPbouiCOM.PictureBox).Picture = leftpic;

                SAPb.Items it = form.Items;
                SAPb.Item oItem = it.Item("grdItms");
                global::SAPbouiCOM.Grid g = (oItem.Specific as SAPb.Grid);
                // Adds yellow arrows to the ItemCode and WhsCode columns of grdItms, passing a
                // different string argument for each.
                CylaLia.Core.UI.Tools.UITools.AddYellowArrowToGrid(g, "ItemCode", "4");
                CylaLia.Core.UI.Tools.UITools.AddYellowArrowToGrid(g, "WhsCode", "64");
                // The COM wrappers are released as soon as they are no longer needed. The oItem
                // variable is reused for grdSerials below.
                Marshal.ReleaseComObject(g);
                Marshal.ReleaseComObject(oItem);

                // Collects the user-defined fields of the OSRN system table, passing an empty
                // first argument.
                var udfSerials = CylaLia.Core.DI.Tools.UDFTools.GetUDFFromSystemTable(string.Empty, "OSRN");

                SAPb.DataTable dtSerials = form.DataSources.DataTables.Item("dtSerials");

                oItem = it.Item("grdSerials");
                // These two objects are fetched through form.Items directly and are not released
                // in this method.
                SAPb.Grid grdSelSer = (form.Items.Item("grdSelSer").Specific as SAPb.Grid);
                SAPb.ButtonCombo oBtnCmb = (form.Items.Item("AutoSelect").Specific as SAPb.ButtonCombo);

                oBtnCmb.ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                // The event handler fills the combo, passing true as its flag.
                Events.Custom.PickOrderSelector.Serials.PickOrderSerialSelectorEventHandler.ReloadAutoSelectButton(oBtnCmb, true);

                SAPb.Grid gridSn = (oItem.Specific as SAPb.Grid);
                
                // For each field, a 254-character alphanumeric column named after it is added to
                // dtSerials. The grid column of that name then gets the field description as
                // caption and description and is made read-only. With no fields, nothing is added.
                foreach (var field in udfSerials)
                {
                    dtSerials.Columns.Add(field.GetName(), global::SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 254);
                    gridSn.Columns.Item(field.GetName()).TitleObject.Caption = field.GetDescription();
                    gridSn.Columns.Item(field.GetName()).Description = field.GetDescription();
                    gridSn.Columns.Item(field.GetName()).Editable = false;
                }
                // Both grids get arrows on their serial and batch columns. The selected-serials
                // grid names its internal serial column IntSerNum, while grdSerials uses
                // IntSerial.
                CylaLia.Core.UI.Tools.UITools.AddYellowArrowToGrid(gridSn, "ManSerial", "4");
                CylaLia.Core.UI.Tools.UITools.AddYellowArrowToGrid(gridSn, "IntSerial", "4");
                CylaLia.Core.UI.Tools.UITools.AddYellowArrowToGrid(gridSn, "BatchId", "4");
                CylaLia.Core.UI.Tools.UITools.AddYellowArrowToGrid(gridSn, "SysNum", "4");

                CylaLia.Core.UI.Tools.UITools.AddYellowArrowToGrid(grdSelSer, "ManSerial", "4");
                CylaLia.Core.UI.Tools.UITools.AddYellowArrowToGrid(grdSelSer, "IntSerNum", "4");
                CylaLia.Core.UI.Tools.UITools.AddYellowArrowToGrid(grdSelSer, "BatchId", "4");

                // After this, the Items collection and grid wrappers are released and not used
                // again.
                Marshal.ReleaseComObject(gridSn);
                Marshal.ReleaseComObject(oItem);
                Marshal.ReleaseComObject(it);

                // Pane 0 is shown, and grdSerials becomes the form's matrix UID.
                form.PaneLevel = 0;
                form.Settings.MatrixUID = "grdSerials";
                // Clears the shared flag, so any check of it treats the context menu as not yet
                // initialized.
                FormSettingsHolder.IsContextMenuInitialized = false;

                // The resizer event is looked up by FormTypeEx here, where the bin allocation form
                // uses FormType.
                var appEvent = Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as Core.UI.Events.ApplicationItemEvent;
                appEvent.formresizer.UpdateFromOnLoad(form);
                // Same clamp to the original XML size as the bin form. Any exception here is
                // swallowed silently, and the form is not explicitly unfrozen.
                System.Threading.Thread form_resize_thread = new System.Threading.Thread(delegate ()
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        var newHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var newWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(newWidth, newHeight);
                        form.Freeze(false);
                    } catch (Exception) {
                    }
                });
                form_resize_thread.Start();
            }
            catch (Exception e1)
            {
                // Shows the translated init-error message with the exception text, then registers
                // the error.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e1.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e1.Message, true, e1);
            }
            finally
            {
                // Unfreezes before showing, on both success and failure.
                form.Freeze(false);
                form.Visible = true;
            }
        }
        #region Classes
        /// <summary>
        /// The nested classes are empty groupings.
        /// </summary>
        public class Controls
        {
            public class grdItems
            {
            }
        }
        public class DataSources
        {
            public class DataTables
            {
                public class dtPickItms
                {
                    public class ColumnNames
                    {
                    }
                }

                public class dtSerials
                {
                    public class ColumnNames
                    {
                    }
                }

                public class dtSelSer
                {
                    public class ColumnNames
                    {
                    }
                }
            }

            public class DbDataSources
            {
            }

            public class UserDataSources
            {
            }
        }

        public class ChooseFromLists
        {
        }

        public class ContextMenuItems
        {
        }
        #endregion Classes
    }
}
