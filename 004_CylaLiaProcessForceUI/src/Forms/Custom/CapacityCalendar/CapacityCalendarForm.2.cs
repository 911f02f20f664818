/*
 * Sets up the capacity calendar form, which the LoadForm attribute binds to its XML layout and
 * form type ID for the CE and Partner licence types. When the form opens, InitializeForm first
 * switches to the resource folder tab. Then, between one freeze and one unfreeze so the form
 * redraws only once, it disables a fixed list of seventeen items. The nested constant classes
 * declare no members.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms.FormRemarks;
using CylaLia.ProcessForce.UI.UiUtility;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.CapacityCalendarControl;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Costing;
using CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar;
using System.Data;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Forms.Menu;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CapacityCalendar
{
    /// <summary>
    /// The XML path and the form type ID in the array tell the base framework which layout to load
    /// for this class and which form type to tie it to.
    /// </summary>
    [LoadForm("UI/Forms/Custom/CapacityCalendar/DORBEFEN_CapacityCalendarForm.xml", new string[] { "DORBEFEN_22" }, RequiredLicenceType.CE, RequiredLicenceType.Partner)]
    class CapacityCalendarForm : AbstractFormInitializer
    {
        #region Constatns
        // These nested classes only group names and declare no members.
        internal class Controls
        {
            internal class ResourcesMatrixColumns
            {

            }
           
            internal class PeriodsMatrixColumns
            {

            }
            internal class DefineNewPeriodControls
            {

            }

            internal class ContinuousPeriodsMatrixColumns
            {

            }


        }
        internal class ChooseFromLists
        {

        }
        internal class DataSources
        {

            internal class UserDataSources
            {

            }
            internal class DataTables
            {

                internal class ContinuousPeriodsDataTableColumns
                {

                }
            }
        }




        #endregion

        #region Consturctor
        // The constructor holds no state of its own and only passes the application object to the
        // base initializer.
        public CapacityCalendarForm(Application application) : base(application)
        {

        }

        #endregion

        #region Override methods
        // The folder is selected before the freeze starts, so the tab change happens outside the
        // frozen block that holds the item updates.
        public override void InitializeForm(Form form)
        {
            SelectDefaultFolder(form);
            // Freezing keeps the form from redrawing after each of the item changes that follow.
            form.Freeze(true);
            form.Items.Item("dprMonCbx").Enabled = false;
            form.Items.Item("dprTueCbx").Enabled = false;
            form.Items.Item("dprWedCbx").Enabled = false;
            form.Items.Item("dprThuCbx").Enabled = false;
            form.Items.Item("dprFriCbx").Enabled = false;
            form.Items.Item("dprSatCbx").Enabled = false;
            form.Items.Item("dprSunCbx").Enabled = false;
            form.Items.Item("dprSepCbx").Enabled = false;
            form.Items.Item("prdStDBox").Enabled = false;
            form.Items.Item("prdEnDBox").Enabled = false;
            form.Items.Item("prdStHBox").Enabled = false;
            form.Items.Item("prdEnHBox").Enabled = false;
            form.Items.Item("prdStMBox").Enabled = false;
            form.Items.Item("prdEnMBox").Enabled = false;
            form.Items.Item("prdAvlBox").Enabled = false;
            form.Items.Item("prdCrtBtn").Enabled = false;
            form.Items.Item("prdClrBtn").Enabled = false;
            form.Freeze(false);
 
        }





        // The `as` cast gives null when the item is not a Folder, and the Select call then throws
        // a NullReferenceException.
        private void SelectDefaultFolder(Form form)
        {


            (form.Items.Item("cclRscTab").Specific as Folder).Select();
            
      
        }
        #endregion
    }
}
