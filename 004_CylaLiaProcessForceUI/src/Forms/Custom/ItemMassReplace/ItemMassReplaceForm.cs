/*
 * Prepares the item mass replace form when it loads. It seeds the two ratio fields and three check
 * flags and makes two combo boxes show values only. It binds each column of the BomMtx matrix to
 * the same-named column of the BomsDt data table, then enlarges the form so it is never smaller
 * than its original XML size. GetScalingData separately lists the items that automatic resizing
 * acts on. Setup errors go to the status bar, and the form is unfrozen whether or not setup
 * succeeds.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Api;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Desktop.Database.Queries;
using CylaLia.ProcessForce.Database.Queries;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Queries.Reporting;
using CylaLia.ProcessForce.UI.Forms.ProductionOrder.ItemReplace;
using CylaLia.ProcessForce.MRO.Resources;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemMassReplace
{
    /// <summary>
    /// Opens only when both the Desktop and MasterData licence types are required and met, under
    /// the form type DORBEFEN_ItemMassRep.
    /// </summary>
    [LoadForm("DORBEFEN_ItemMassRep", @"UI/Forms/Custom/ItemMassReplace/DORBEFEN_ItemMassReplaceForm.xml", new string[] { "DORBEFEN_3" }, RequiredLicenceType.Desktop, RequiredLicenceType.MasterData)]
    partial class ItemMassReplaceForm : AbstractFormInitializer
    {
        #region Constructors
        public ItemMassReplaceForm(Application application)
            : base(application)
        {
        }

        #endregion Constructors

        #region Methods

        // Everything runs in one try block, so an exception at any step skips all later steps,
        // including the resize.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Drawing is held off while the many data source, combo box and matrix changes
                // below are applied.
                form.Freeze(true);

                // Default ratio for bom replace and scrap row
                form.DataSources.UserDataSources.Item("RatioUds").ValueEx = "1";
                form.DataSources.UserDataSources.Item("ScrpRatio").ValueEx = "1";

                // Expanding Combo boxes to show values only
                (form.Items.Item("RevNItmTbx").Specific as ComboBox).ExpandType = BoExpandType.et_ValueOnly;
                (form.Items.Item("RevItmTbx").Specific as ComboBox).ExpandType = BoExpandType.et_ValueOnly;

                // If BomMtx is not a matrix, the as cast yields null and the first Bind call below
                // throws, which the catch reports.
                Matrix matrix = form.Items.Item("BomMtx").Specific as Matrix;

                // Fourteen columns are bound, each to the BomsDt column of the same name. Rows
                // placed in that data table then show in the matrix, and edits in bound columns go
                // back to it. A column name missing from BomsDt makes Bind throw and stops setup
                // here.
                matrix.Columns.Item("RowNoCol").DataBind.Bind("BomsDt", "RowNoCol");
                matrix.Columns.Item("UpdateCol").DataBind.Bind("BomsDt", "UpdateCol");
                matrix.Columns.Item("CompCol").DataBind.Bind("BomsDt", "CompCol");
                matrix.Columns.Item("CompColTr").DataBind.Bind("BomsDt", "CompColTr");
                matrix.Columns.Item("BomCodeCol").DataBind.Bind("BomsDt", "BomCodeCol");
                matrix.Columns.Item("ItmCodeCol").DataBind.Bind("BomsDt", "ItmCodeCol");
                matrix.Columns.Item("ItmDescCol").DataBind.Bind("BomsDt", "ItmDescCol");
                matrix.Columns.Item("RevCodeCol").DataBind.Bind("BomsDt", "RevCodeCol");
                matrix.Columns.Item("RevNameCol").DataBind.Bind("BomsDt", "RevNameCol");
                matrix.Columns.Item("LineNoCol").DataBind.Bind("BomsDt", "LineNoCol");
                matrix.Columns.Item("SeqCol").DataBind.Bind("BomsDt", "SeqCol");
                matrix.Columns.Item("QtyCol").DataBind.Bind("BomsDt", "QtyCol");
                matrix.Columns.Item("FctCol").DataBind.Bind("BomsDt", "FctCol");
                matrix.Columns.Item("RstCol").DataBind.Bind("BomsDt", "RstCol");

                // All three flags start at Y, so the form opens with each of these options set.
                form.DataSources.UserDataSources.Item("chkItmUds").Value = "Y";
                form.DataSources.UserDataSources.Item("chkCopUds").Value = "Y";
                form.DataSources.UserDataSources.Item("chkScrUds").Value = "Y";

                form.Freeze(true);

                // Each dimension takes the larger of the current size and the original XML size.
                // For example, a height of 400 with originalXmlHeight 500 becomes 500, while a
                // width of 900 with originalXmlWidth 700 stays 900.
                var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(width, height);

                form.Freeze(false);
            }
            catch (Exception ex)
            {
                // The message key and the exception text are shown on the status bar, and the
                // exception is not passed on.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // This runs on both paths, so the form is released even when setup stopped early.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// set autor resizing for the form
        /// </summary>
        public override List<Control> GetScalingData()
        {
            // Each entry pairs an item UID with flags. Only BomMtx and BomRct pass true and a
            // third argument, while every other listed item passes a single false. Items not
            // listed here are not included in the returned scaling data.
            return new List<Control>(1)
            {
                new Control("1", false),
                new Control("2", false),
                new Control("BomMtx", true, true),
                new Control("BomRct", true, true),
                new Control("NewInf1Lbl", false),
                new Control("NewInf2Lbl", false),
                new Control("NewInf3Lbl", false),
                new Control("NewItmLbl", false),
                new Control("NewItmTbx", false),
                new Control("NewDscLbl", false),
                new Control("NewDscTbx", false),
                new Control("RatioLbl", false),
                new Control("RatioTbx", false),
                new Control("ScrpRLbl", false),
                new Control("ScrpRTbx", false),
                new Control("NewLnk", false),
                new Control("NewRevLnk", false),
                new Control("RevNItmLbl", false),
                new Control("RevNItmTbx", false),
                new Control("ReplLbl", false),
                new Control("chkItems", false),
                new Control("chkCoProd",false),
                new Control("chkScrp", false),
                new Control("RevNDscLbl",false),
                new Control("RevNDscTbx",false),
            };
        }

        #endregion Methods

        #region Nested Classes

        internal partial class Controls
        {
            #region Constructors

            /// <summary>
            /// Partial nested class with only an empty public constructor. The same is true of
            /// every nested class below, including the nested BillOfMaterials and Columns classes.
            /// </summary>
            public Controls()
            {
            }

            #endregion Constructors

            #region Nested Classes

            internal partial class BillOfMaterials
            {
                #region Constructors

                public BillOfMaterials()
                {
                }

                #endregion Constructors

                #region Nested Classes

                internal partial class Columns
                {
                    #region Constructors

                    public Columns()
                    {
                    }

                    #endregion Constructors
                }

                #endregion Nested Classes
            }

            #endregion Nested Classes
        }

        internal partial class DataSources
        {
            #region Constructors

            public DataSources()
            {
            }

            #endregion Constructors

            #region Nested Classes

            internal partial class UserDataSources
            {
                #region Constructors

                public UserDataSources()
                {
                }

                #endregion Constructors
            }

            internal partial class DataTables
            {
                #region Constructors

                public DataTables()
                {
                }

                #endregion Constructors

                #region Nested Classes

                internal partial class BillOfMaterials
                {
                    #region Constructors

                    public BillOfMaterials()
                    {
                    }

                    #endregion Constructors

                    #region Nested Classes

                    internal partial class Columns
                    {
                        #region Constructors

                        public Columns()
                        {
                        }

                        #endregion Constructors
                    }

                    #endregion Nested Classes
                }

                #endregion Nested Classes
            }

            #endregion Nested Classes
        }

        internal partial class ChooseFromLists
        {
            #region Constructors

            public ChooseFromLists()
            {
            }

            #endregion Constructors
        }

        #endregion Nested Classes
    }
}
