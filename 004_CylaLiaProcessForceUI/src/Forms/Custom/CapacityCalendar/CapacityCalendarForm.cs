/*
 * Sets up the capacity calendar form when it loads. It opens the resources tab, then disables the
 * weekday and separator checkboxes, the period date, hour, minute and availability boxes, and the
 * create and clear buttons, so no new period can be entered on first display. The nested classes
 * group names under Controls, ChooseFromLists and DataSources, but in the shown code they hold
 * only constructors.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;
using System.Linq;

using T = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CapacityCalendar
{
    /// <summary>
    /// Binds this initializer to the form type and its XML layout file, and lists Standard and
    /// ProcessForce as the required licence types.
    /// </summary>
    [LoadForm("DORBEFEN_CapCalendar", "UI/Forms/Custom/CapacityCalendar/DORBEFEN_CapacityCalendarForm.xml", new[] { "DORBEFEN_22" }, RequiredLicenceType.Standard, RequiredLicenceType.ProcessForce)]
    class CapacityCalendarForm : AbstractFormInitializer
    {
        public CapacityCalendarForm(Application application) : base(application)
        {

        }

        public override void InitializeForm(T.Form form)
        {
            try
            {
                // Selecting the resources folder makes it the visible tab. This happens before the
                // Freeze/unfreeze pair, so the tab switch is drawn at once instead of being held
                // back with the changes below.
                SelectDefaultFolder(form);
                // Freeze stops the form from redrawing while the items are disabled one by one.
                // The matching Freeze(false) after the last button lets the form repaint a single
                // time with every change in place.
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
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SelectDefaultFolder(Form form)
        {
            // The item is cast with as, so if cclRscTab is not a folder the cast gives null and
            // the Select call throws a NullReferenceException.
            var folder = (form.Items.Item("cclRscTab").Specific as T.Folder);
            folder.Select();
        }

        internal class Controls
        {
            public Controls() { }

            internal class ResourcesMatrixColumns
            {
                public ResourcesMatrixColumns() { }
            }

            internal class PeriodsMatrixColumns
            {
                public PeriodsMatrixColumns() { }
            }

            internal class DefineNewPeriodControls
            {
                public DefineNewPeriodControls() { }
            }

            internal class ContinuousPeriodsMatrixColumns
            {
                public ContinuousPeriodsMatrixColumns() { }
            }
        }

        internal class ChooseFromLists { public ChooseFromLists() { } }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
            }

            internal class DataTables
            {
                public DataTables() { }

                internal class ContinuousPeriodsDataTableColumns
                {
                    public ContinuousPeriodsDataTableColumns() { }
                }
            }
        }
    }
}
