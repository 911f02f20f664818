/*
 * Sets up the item mass replace form and tells the resize framework how each control behaves.
 * InitializeForm runs while the form is frozen. It sets both ratio fields to 1 and limits two
 * combo boxes to showing values. It binds every BOM matrix column to the same-named column of the
 * "BomsDt" data table and ticks three check boxes. It then enlarges the form to at least its
 * designed size. GetScalingData returns the control list the base class uses when the form is
 * resized. Errors are shown on the status bar, and the form is always unfrozen at the end.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Enums;
using CylaLia.ProcessForce.API.Utils;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemMassReplace
{
    /// <summary>
    /// The form loads from this XML under form type "DORBEFEN_3" and needs either of the two licence
    /// types listed.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemMassReplace/DORBEFEN_ItemMassReplaceForm.xml", new string[] { "DORBEFEN_3" }, RequiredLicenceType.EnterpriseSuite, RequiredLicenceType.ProcessForce)]
    internal class ItemMassReplaceForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemMassReplaceForm(Application application)
          : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // ValueEx writes the string without culture formatting, so both ratio fields start
                // at exactly 1.
                form.DataSources.UserDataSources.Item("RatioUds").ValueEx = "1";
                form.DataSources.UserDataSources.Item("ScrpRatio").ValueEx = "1";

                (form.Items.Item("RevNItmTbx").Specific as ComboBox).ExpandType = BoExpandType.et_ValueOnly;
                (form.Items.Item("RevItmTbx").Specific as ComboBox).ExpandType = BoExpandType.et_ValueOnly;

                // Each matrix column is bound to a column with the same name in the "BomsDt" data
                // table. A name missing from that table makes Bind throw, and the remaining
                // bindings are skipped through the catch block.
                var bomMtx = form.Items.Item("BomMtx").Specific as Matrix;

                bomMtx.Columns.Item("RowNoCol").DataBind.Bind("BomsDt", "RowNoCol");
                bomMtx.Columns.Item("UpdateCol").DataBind.Bind("BomsDt", "UpdateCol");
                bomMtx.Columns.Item("CompCol").DataBind.Bind("BomsDt", "CompCol");
                bomMtx.Columns.Item("CompColTr").DataBind.Bind("BomsDt", "CompColTr");
                bomMtx.Columns.Item("BomCodeCol").DataBind.Bind("BomsDt", "BomCodeCol");
                bomMtx.Columns.Item("ItmCodeCol").DataBind.Bind("BomsDt", "ItmCodeCol");
                bomMtx.Columns.Item("ItmDescCol").DataBind.Bind("BomsDt", "ItmDescCol");
                bomMtx.Columns.Item("RevCodeCol").DataBind.Bind("BomsDt", "RevCodeCol");
                bomMtx.Columns.Item("RevNameCol").DataBind.Bind("BomsDt", "RevNameCol");
                bomMtx.Columns.Item("LineNoCol").DataBind.Bind("BomsDt", "LineNoCol");
                bomMtx.Columns.Item("SeqCol").DataBind.Bind("BomsDt", "SeqCol");
                bomMtx.Columns.Item("QtyCol").DataBind.Bind("BomsDt", "QtyCol");
                bomMtx.Columns.Item("FctCol").DataBind.Bind("BomsDt", "FctCol");
                // The fourteen bindings cover every matrix column the rest of the form reads or
                // fills through the data table.
                bomMtx.Columns.Item("RstCol").DataBind.Bind("BomsDt", "RstCol");

                // "Y" ticks a check box, so all three start checked.
                form.DataSources.UserDataSources.Item("chkItmUds").Value = "Y";
                form.DataSources.UserDataSources.Item("chkCopUds").Value = "Y";
                form.DataSources.UserDataSources.Item("chkScrUds").Value = "Y";

                form.Freeze(true);
                // The size only ever grows, never shrinks. For example, a height of 300 against an
                // originalXmlHeight of 450 resizes to 450, while a height of 600 stays 600; the
                // same applies to the width.
                var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(width, height);
                form.Freeze(false);
            }
            catch (System.Exception ex)
            {
                // The exception text is passed as the only argument of the localized message.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[]
                {
          ex.Message
                });
            }
            finally
            {
                // This second Freeze(false) also runs when an exception skips the one inside the
                // try block.
                form.Freeze(false);
            }
        }

        // Lists each control by item ID for the base class's resizing logic. BomMtx and BomRct are
        // the only entries created with two true flags; every other control passes a single false.
        // Any control not listed here gets no scaling entry.
        public override System.Collections.Generic.List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            // The capacity argument is only an initial size; the list grows to hold all 26
            // entries.
            return new System.Collections.Generic.List<CylaLia.Core.UI.Resizing.Control>(1)
            {
                new CylaLia.Core.UI.Resizing.Control("1", false),
                new CylaLia.Core.UI.Resizing.Control("2", false),
                new CylaLia.Core.UI.Resizing.Control("BomMtx", true, true),
                new CylaLia.Core.UI.Resizing.Control("BomRct", true, true),
                new CylaLia.Core.UI.Resizing.Control("NewInf1Lbl", false),
                new CylaLia.Core.UI.Resizing.Control("NewInf2Lbl", false),
                new CylaLia.Core.UI.Resizing.Control("NewInf3Lbl", false),
                new CylaLia.Core.UI.Resizing.Control("NewItmLbl", false),
                new CylaLia.Core.UI.Resizing.Control("NewItmTbx", false),
                new CylaLia.Core.UI.Resizing.Control("NewDscLbl", false),
                new CylaLia.Core.UI.Resizing.Control("NewDscTbx", false),
                new CylaLia.Core.UI.Resizing.Control("RatioLbl", false),
                new CylaLia.Core.UI.Resizing.Control("RatioTbx", false),
                new CylaLia.Core.UI.Resizing.Control("ScrpRLbl", false),
                new CylaLia.Core.UI.Resizing.Control("ScrpRTbx", false),
                new CylaLia.Core.UI.Resizing.Control("NewLnk", false),
                new CylaLia.Core.UI.Resizing.Control("NewRevLnk", false),
                new CylaLia.Core.UI.Resizing.Control("RevNItmLbl", false),
                new CylaLia.Core.UI.Resizing.Control("RevNItmTbx", false),
                new CylaLia.Core.UI.Resizing.Control("ReplLbl", false),
                new CylaLia.Core.UI.Resizing.Control("chkItems", false),
                new CylaLia.Core.UI.Resizing.Control("chkCoProd", false),
                new CylaLia.Core.UI.Resizing.Control("chkScrp", false),
                new CylaLia.Core.UI.Resizing.Control("RevNDscLbl", false),
                new CylaLia.Core.UI.Resizing.Control("RevNDscTbx", false) };
        }

        // The nested Controls, DataSources and ChooseFromLists classes below contain only empty
        // constructors.
        internal class Controls
        {
            public Controls()
            {
            }

            internal class BillOfMaterials
            {
                public BillOfMaterials()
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
            }

            internal class DataTables
            {
                public DataTables()
                {
                }

                internal class BillOfMaterials
                {
                    public BillOfMaterials()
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
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
