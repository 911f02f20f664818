/*
 * Builds the vehicle inspection form when it opens: it creates an empty vehicle inspection
 * document, binds its user fields to the form, and loads every inspection reason. The reasons are
 * then split by their check flags into the reason combo boxes of each check group. Combo display
 * is set up only after all values are loaded. A short background thread enlarges the window back
 * to its XML size if it opened smaller. The finally block always leaves the form in add mode,
 * visible and unfrozen, even when a step fails.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.API.Documents._Quality_Control_._VehicleInspections_.VehicleInspectionReason;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspection
{
    /// <summary>
    /// The attribute ties this initializer to the form type id and its XML layout, and also lists
    /// two further identifiers and two RequiredLicenceType values.
    /// </summary>
    [LoadForm("DORBEFEN_VehInsp", "UI/Forms/Custom/QualityControl/VehicleInspection/DORBEFEN_VehicleInspectionForm.xml", new string[] { "DORBEFEN_VIC", "DORBEFEN_VIC_Sales" }, RequiredLicenceType.VehicleInspection, RequiredLicenceType.QualityControl)]
    class VehicleInspectionForm : AbstractFormInitializer
    {
        // Only hands the application object to the base initializer; all form setup happens in
        // InitializeForm.
        public VehicleInspectionForm(SAPbouiCOM.Application application) : base(application) { }
        // Everything runs inside one freeze, so the combo fills are not redrawn one by one. Any
        // exception goes to the catch, and the form is still shown by the finally block.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // The factory result is cast with as. If it is not an IVehicleInspection, the
                // variable is null, and the next call throws into the catch below.
                IVehicleInspection vehicleInspection = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OQCVIC) as IVehicleInspection;

                UDFInitializator.InitializeUserFields(vehicleInspection, ref form);

                // The full reason list is loaded once, and the seven lists below are filtered from
                // it in memory.
                var vehicleInspectionReasonSimpleLists = vehicleInspection.GetAllVehicleInspectionReasons();

                // FindAll builds a new list for each flag. A reason with several flags set appears
                // in several groups, and a reason with none appears in no combo.
                var chemList = vehicleInspectionReasonSimpleLists.FindAll(d => d.ChemicalCheck == true);
                var rubList = vehicleInspectionReasonSimpleLists.FindAll(d => d.RubbishCheck == true);
                var spoiList = vehicleInspectionReasonSimpleLists.FindAll(d => d.SpoledCheck == true);
                var odorList = vehicleInspectionReasonSimpleLists.FindAll(d => d.OdorCheck == true);
                var pestList = vehicleInspectionReasonSimpleLists.FindAll(d => d.PestCheck == true);
                var pgList = vehicleInspectionReasonSimpleLists.FindAll(d => d.PcgCheck == true);
                var tempList = vehicleInspectionReasonSimpleLists.FindAll(d => d.TempCheck == true);


                // Series values are loaded for this form type in view mode, before the reason
                // combos are filled.
                var seriesCmb = form.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox;
                seriesCmb.ValidValues.LoadSeries(FormTypeEx, SAPbouiCOM.BoSeriesMode.sf_View);

                // Each check group has three combos that get the same values, with the reason code
                // as value and the reason name as description. A missing id or non-combo item
                // makes a later call throw, which the catch reports.
                var chemicalCombo1 = form.Items.Item("ChSpCbx1").Specific as SAPbouiCOM.ComboBox;
                var chemicalCombo2 = form.Items.Item("ChSpCbx2").Specific as SAPbouiCOM.ComboBox;
                var chemicalCombo3 = form.Items.Item("ChSpCbx3").Specific as SAPbouiCOM.ComboBox;
                // If a group's list is empty, its combos are left with no valid values.
                chemList.ForEach(d =>
                {
                    chemicalCombo1.ValidValues.Add(d.RsnCode, d.RsnName);
                    chemicalCombo2.ValidValues.Add(d.RsnCode, d.RsnName);
                    chemicalCombo3.ValidValues.Add(d.RsnCode, d.RsnName);
                });

                var rubbishcCombo1 = form.Items.Item("RubCbx1").Specific as SAPbouiCOM.ComboBox;
                var rubbishCombo2 = form.Items.Item("RubCbx2").Specific as SAPbouiCOM.ComboBox;
                var rubbishCombo3 = form.Items.Item("RubCbx3").Specific as SAPbouiCOM.ComboBox;
                rubList.ForEach(d =>
                {
                    rubbishcCombo1.ValidValues.Add(d.RsnCode, d.RsnName);
                    rubbishCombo2.ValidValues.Add(d.RsnCode, d.RsnName);
                    rubbishCombo3.ValidValues.Add(d.RsnCode, d.RsnName);
                });

                var spoiledCombo1 = form.Items.Item("SpPrCbx1").Specific as SAPbouiCOM.ComboBox;
                var spoiledCombo2 = form.Items.Item("SpPrCbx2").Specific as SAPbouiCOM.ComboBox;
                var spoiledCombo3 = form.Items.Item("SpPrCbx3").Specific as SAPbouiCOM.ComboBox;
                spoiList.ForEach(d =>
                {
                    spoiledCombo1.ValidValues.Add(d.RsnCode, d.RsnName);
                    spoiledCombo2.ValidValues.Add(d.RsnCode, d.RsnName);
                    spoiledCombo3.ValidValues.Add(d.RsnCode, d.RsnName);
                });

                var odorCombo1 = form.Items.Item("OdInCbx1").Specific as SAPbouiCOM.ComboBox;
                var odorCombo2 = form.Items.Item("OdInCbx2").Specific as SAPbouiCOM.ComboBox;
                var odorCombo3 = form.Items.Item("OdInCbx3").Specific as SAPbouiCOM.ComboBox;
                odorList.ForEach(d =>
                {
                    odorCombo1.ValidValues.Add(d.RsnCode, d.RsnName);
                    odorCombo2.ValidValues.Add(d.RsnCode, d.RsnName);
                    odorCombo3.ValidValues.Add(d.RsnCode, d.RsnName);
                });

                var pestCombo1 = form.Items.Item("PeInCbx1").Specific as SAPbouiCOM.ComboBox;
                var pestCombo2 = form.Items.Item("PeInCbx2").Specific as SAPbouiCOM.ComboBox;
                var pestCombo3 = form.Items.Item("PeInCbx3").Specific as SAPbouiCOM.ComboBox;
                pestList.ForEach(d =>
                {
                    pestCombo1.ValidValues.Add(d.RsnCode, d.RsnName);
                    pestCombo2.ValidValues.Add(d.RsnCode, d.RsnName);
                    pestCombo3.ValidValues.Add(d.RsnCode, d.RsnName);
                });

                var pgCombo1 = form.Items.Item("PgInCbx1").Specific as SAPbouiCOM.ComboBox;
                var pgCombo2 = form.Items.Item("PgInCbx2").Specific as SAPbouiCOM.ComboBox;
                var pgCombo3 = form.Items.Item("PgInCbx3").Specific as SAPbouiCOM.ComboBox;
                pgList.ForEach(d =>
                {
                    pgCombo1.ValidValues.Add(d.RsnCode, d.RsnName);
                    pgCombo2.ValidValues.Add(d.RsnCode, d.RsnName);
                    pgCombo3.ValidValues.Add(d.RsnCode, d.RsnName);
                });

                // The temperature group has only two combos, unlike the three of every other
                // group.
                var tempCombo1 = form.Items.Item("TempCbx1").Specific as SAPbouiCOM.ComboBox;
                var tempCombo2 = form.Items.Item("TempCbx2").Specific as SAPbouiCOM.ComboBox;
                tempList.ForEach(d =>
                {
                    tempCombo1.ValidValues.Add(d.RsnCode, d.RsnName);
                    tempCombo2.ValidValues.Add(d.RsnCode, d.RsnName);
                });


                //To macie zawsze na koniec!
                InitializeComboBoxControls(form);

                // The resize runs on its own thread after a 10 ms pause. It is outside this
                // method's try block, so its exceptions are swallowed by its own empty catch and
                // never reach the error handler below.
                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        // The thread freezes and unfreezes the form itself, separately from the
                        // freeze pair of the main method.
                        form.Freeze(true);
                        // Each dimension is raised to at least its XML value and never shrunk. For
                        // example, with originalXmlHeight 500, a current height of 400 gives 500,
                        // while 600 stays 600. The same rule applies to the width.
                        var yheight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var xwidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

                        form.Resize(xwidth, yheight);
                        form.Freeze(false);
                    }
                    catch { }
                });
                thread.Start();
            }
            catch (Exception ex)
            {
                // Failures are both shown in the status bar under a message key and passed to the
                // exception handler with the full exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs on success and failure alike. The mode is set to OK and then to add,
                // so the form always ends in add mode before it is made visible and the freeze
                // from the start is released.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                form.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        // Sets every reason combo, the series combo and DocTypCmb to show descriptions only. For
        // the reason combos that means reason names rather than codes. Nothing changes when the
        // form's type differs from FormTypeEx.
        private void InitializeComboBoxControls(SAPbouiCOM.Form form)
        {
            if (form.TypeEx == FormTypeEx)
            {
                ((SAPbouiCOM.ComboBox)form.Items.Item("SeriesCmb").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("ChSpCbx1").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("ChSpCbx2").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("ChSpCbx3").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("RubCbx1").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("RubCbx2").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("RubCbx3").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("SpPrCbx1").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("SpPrCbx2").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("SpPrCbx3").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("OdInCbx1").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("OdInCbx2").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("OdInCbx3").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("PeInCbx1").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("PeInCbx2").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("PeInCbx3").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("PgInCbx1").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("PgInCbx2").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("PgInCbx3").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("TempCbx1").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("TempCbx2").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((SAPbouiCOM.ComboBox)form.Items.Item("DocTypCmb").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
        }

        #region[ItemUiDescription]
        // Declares only a parameterless constructor; the methods above look controls up directly
        // by their string ids.
        internal class Controls
        {
            #region Controls
            public Controls() { }
            #endregion
        }
        #endregion
        #region[DataSources]
        // Has only constructors here, itself and its nested UserDataSources class. The form's data
        // comes from the document's user fields and the reason lists loaded above.
        internal class DataSources
        {
            public DataSources() { }

            #region[UserDataSources]
            public class UserDataSources
            {
                #region Controls
                public UserDataSources() { }
                #endregion
            }
            #endregion
        }
        #endregion
        #region[ChooseFromLists]
        // Declares only a parameterless constructor; the form setup above registers no
        // choose-from-lists.
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        #endregion
        #region[ContextMenus]
        // Declares only a parameterless constructor; the form setup above adds no context menu
        // entries.
        internal class ContextMenu
        {
            public ContextMenu() { }
        }
        #endregion
    }
}
