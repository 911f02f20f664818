/*
 * Prepares the counter scheme form when it loads. The form is frozen, user fields are added from
 * the counter scheme object that the factory returns, and three combo boxes are set to show
 * descriptions only. Any exception goes to the exception handler, which registers and displays it.
 * The finally block then makes the form visible and unfreezes it.
 */
#region using
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
#endregion

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.CounterScheme
{
    /// <summary>
    /// Registers the form for the DORBEFEN_OCTR object, loadable with a Production or Full licence.
    /// </summary>
    [LoadForm("DORBEFEN_CtScheme", @"UI/Forms/Custom/QualityControl/CounterScheme/CounterSchemeForm.xml", new string[] { "DORBEFEN_OCTR" }, RequiredLicenceType.Production, RequiredLicenceType.Full)]
    internal class CounterSchemeForm : AbstractFormInitializer
    {
        public CounterSchemeForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // Because the form is passed by ref, this call may replace the reference that
                // SetComboBoxes and the finally block use after it.
                UDFInitializator.InitializeUserFields(UdoFactoryClass.CounterSchemeCreate(), ref form);
                SetComboBoxes(form);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetComboBoxes(Form form)
        {
            List<String> comboBoxIds = new List<string>(1);
            comboBoxIds.Add("TypeCmb");
            comboBoxIds.Add("UoMTypeCmb");
            comboBoxIds.Add("QcDocCmb");
            var items = form.Items;
            try
            {
                // If one of the IDs is not on the form, the lookup throws. The exception reaches
                // the catch in InitializeForm, and the combo boxes after that ID keep their
                // current expand type.
                foreach (String id in comboBoxIds)
                {
                    Item item = items.Item(id);
                    var specific = (ComboBox)item.Specific;
                    try
                    {
                        // With et_DescriptionOnly, the combo box shows the description of each
                        // valid value instead of its value.
                        specific.ExpandType = BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        // These releases run in finally, so each wrapper is released even when the
                        // cast or the property set fails. The Specific is released before the item
                        // it came from.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(specific);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                // The items collection is released only after the loop has finished with every
                // item.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }
    }
}
