/*
 * Initializes the counter scheme form. After freezing, it creates an empty counter scheme document
 * so that UDFInitializator can add that object's user-defined fields to the form, then switches
 * three combo boxes to show only descriptions. Any error in these steps is registered and
 * displayed, and the finally block always shows and unfreezes the form. COM wrappers obtained
 * while configuring the combo boxes are released as soon as they have been used.
 */
using System;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.CounterScheme
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/CounterScheme/CounterSchemeForm.xml", new string[] { "DORBEFEN_OCTR" }, RequiredLicenceType.ProductionPlusQualitySystem, RequiredLicenceType.BaseLayerCF)]
    class CounterSchemeForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public CounterSchemeForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // This document is read only by the user-field initialization on the next line;
                // nothing else in this method uses it.
                ICounterScheme auxObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
                UDFInitializator.InitializeUserFields(auxObject, ref form);
                SetComboBoxes(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Fetches each listed item by ID and sets its combo box to description-only expansion, so
        // both the dropdown and the field show the valid value's description instead of its code.
        // An ID that is missing from the form throws, and the exception is caught by
        // InitializeForm's handler.
        private void SetComboBoxes(Form form)
        {
            List<string> comboBoxList = new List<string>(1);
            comboBoxList.Add("TypeCmb");
            comboBoxList.Add("UoMTypeCmb");
            comboBoxList.Add("QcDocCmb");
            Items items = form.Items;
            try
            {
                foreach (string comboBoxName in comboBoxList)
                {
                    Item item = items.Item(comboBoxName);
                    ComboBox comboBox = item.Specific as ComboBox;
                    // The inner finally releases the combo box and its item before the next ID is
                    // handled, even when setting ExpandType throws, and the outer finally releases
                    // the Items collection afterwards.
                    try
                    {
                        comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(comboBox);
                        Core.DI.Tools.Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        internal class Controls
        {
            public Controls()
            {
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

                internal class Header
                {
                    public Header()
                    {
                    }
                }
            }
        }
    }
}
