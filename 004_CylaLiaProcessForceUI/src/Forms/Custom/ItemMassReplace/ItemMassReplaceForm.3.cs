/*
 * Sets up the item mass replace form by giving the ratio and scrap ratio defaults of 1 and making
 * the revision combo boxes show values only. It binds every column of the BomMtx matrix to the
 * column of the same name in the BomsDt data table and ticks the three check boxes. It then
 * enlarges the form to at least its XML size. GetScalingData supplies the resize rules, in which
 * BomMtx and BomRct stretch in both directions and every other listed control is passed false.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.General;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterial;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Grid;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Process;
using CylaLia.ProcessForce.API.Query;
using CylaLia.ProcessForce.API.Search;
using CylaLia.ProcessForce.API.Shortcuts;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Docks.SideBox;
using CylaLia.ProcessForce.UI.Forms.Custom.StartOperationForm;
using CylaLia.ProcessForce.UI.Forms.OptimizerURCForm;
using CylaLia.ProcessForce.UI.Forms.PPO;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemMassReplace
{
    [LoadForm("UI/Forms/Custom/ItemMassReplace/DORBEFEN_ItemMassReplaceForm.xml", new string[1] { "DORBEFEN_3" }, RequiredLicenceType.Manufacturing)]
    partial class ItemMassReplaceForm: AbstractFormInitializer
    {
        public ItemMassReplaceForm(Application application) : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing hides the many layout and binding changes, and the finally block always
                // unfreezes, even after an exception.
                form.Freeze(true);
                // Both ratios start at the string "1" until the user enters something else.
                form.DataSources.UserDataSources.Item("RatioUds").ValueEx = "1";
                form.DataSources.UserDataSources.Item("ScrpRatio").ValueEx = "1";
                ((ComboBox)form.Items.Item("RevNItmTbx").Specific).ExpandType = BoExpandType.et_ValueOnly;
                ((ComboBox)form.Items.Item("RevItmTbx").Specific).ExpandType = BoExpandType.et_ValueOnly;
                // Matrix columns are bound by name to BomsDt, so each column name here must exist
                // in that data table, and adding a column means adding both a matrix column and a
                // Bind line.
                Matrix BomMtx = form.Items.Item("BomMtx").Specific as Matrix;
                BomMtx.Columns.Item("RowNoCol").DataBind.Bind("BomsDt", "RowNoCol");
                BomMtx.Columns.Item("UpdateCol").DataBind.Bind("BomsDt", "UpdateCol");
                BomMtx.Columns.Item("CompCol").DataBind.Bind("BomsDt", "CompCol");
                BomMtx.Columns.Item("CompColTr").DataBind.Bind("BomsDt", "CompColTr");
                BomMtx.Columns.Item("BomCodeCol").DataBind.Bind("BomsDt", "BomCodeCol");
                BomMtx.Columns.Item("ItmCodeCol").DataBind.Bind("BomsDt", "ItmCodeCol");
                BomMtx.Columns.Item("ItmDescCol").DataBind.Bind("BomsDt", "ItmDescCol");
                BomMtx.Columns.Item("RevCodeCol").DataBind.Bind("BomsDt", "RevCodeCol");
                BomMtx.Columns.Item("RevNameCol").DataBind.Bind("BomsDt", "RevNameCol");
                BomMtx.Columns.Item("LineNoCol").DataBind.Bind("BomsDt", "LineNoCol");
                BomMtx.Columns.Item("SeqCol").DataBind.Bind("BomsDt", "SeqCol");
                BomMtx.Columns.Item("QtyCol").DataBind.Bind("BomsDt", "QtyCol");
                BomMtx.Columns.Item("FctCol").DataBind.Bind("BomsDt", "FctCol");
                BomMtx.Columns.Item("RstCol").DataBind.Bind("BomsDt", "RstCol");
                // All three check box data sources start as "Y", so every check box opens ticked.
                form.DataSources.UserDataSources.Item("chkItmUds").Value = "Y";
                form.DataSources.UserDataSources.Item("chkCopUds").Value = "Y";
                form.DataSources.UserDataSources.Item("chkScrUds").Value = "Y";
                form.Freeze(true);
                // The form never opens smaller than its XML size, though a larger current size is
                // kept. For example, an XML height of 400 with a current height of 350 gives 400,
                // while a current height of 500 stays 500.
                int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(width, height);
                form.Freeze(false);
            }
            catch (Exception e)
            {
                // The error is shown on the status bar with the exception message and is not
                // rethrown, so the form stays open in a partly initialized state.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        // Builds a new list on every call that names each control the resizer handles.
        public override List<Control> GetScalingData()
        {
            List<Control> Controls = new List<Control>();
            Controls.Add(new Control("1", false));
            Controls.Add(new Control("2", false));
            // Only BomMtx and BomRct scale in width and height, absorbing any growth of the form,
            // while the other entries are passed false.
            Controls.Add(new Control("BomMtx", isWidthScalable: true, isHeightScalable: true));
            Controls.Add(new Control("BomRct", isWidthScalable: true, isHeightScalable: true));
            Controls.Add(new Control("NewInf1Lbl", false));
            Controls.Add(new Control("NewInf2Lbl", false));
            Controls.Add(new Control("NewInf3Lbl", false));
            Controls.Add(new Control("NewItmLbl", false));
            Controls.Add(new Control("NewItmTbx", false));
            Controls.Add(new Control("NewDscLbl", false));
            Controls.Add(new Control("NewDscTbx", false));
            Controls.Add(new Control("RatioLbl", false));
            Controls.Add(new Control("RatioTbx", false));
            Controls.Add(new Control("ScrpRLbl", false));
            Controls.Add(new Control("ScrpRTbx", false));
            Controls.Add(new Control("NewLnk", false));
            Controls.Add(new Control("NewRevLnk", false));
            Controls.Add(new Control("RevNItmLbl", false));
            Controls.Add(new Control("RevNItmTbx", false));
            Controls.Add(new Control("ReplLbl", false));
            Controls.Add(new Control("chkItems", false));
            Controls.Add(new Control("chkCoProd", false));
            Controls.Add(new Control("chkScrp", false));
            Controls.Add(new Control("RevNDscLbl", false));
            Controls.Add(new Control("RevNDscTbx", false));
            return Controls;
        }
    }
}
