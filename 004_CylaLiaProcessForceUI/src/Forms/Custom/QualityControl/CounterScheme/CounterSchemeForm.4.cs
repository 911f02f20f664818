/*
 * Initializes the counter scheme form as it opens. With rendering frozen, it creates a counter
 * scheme document object through the factory and passes it, with the form, to UDFInitializator. It
 * then sets three combo boxes to show descriptions only. Any exception from these steps is
 * registered and displayed through ExceptionHandler, and the finally block still shows and
 * unfreezes the form. SetComboBoxes passes each COM wrapper it obtains to Memory.ReleaseComObject
 * in finally blocks, even when a step throws.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.Core;
using CylaLia.Core.UI.Controls.Matrix;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Search;
using CylaLia.Core.UI.Search;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using PostSharp.Patterns.Diagnostics;

using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.CounterScheme
{
    [LoadForm("DORBEFEN_CtScheme", @"UI/Forms/Custom/QualityControl/CounterScheme/CounterSchemeForm.xml", new string[] { "DORBEFEN_OCTR" },RequiredLicenceType.BasicPlanning,RequiredLicenceType.BasicProduction)]
    [LogAspect(AttributeExclude = true)]
    class CounterSchemeForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public CounterSchemeForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                ICounterScheme udoFactoryClass = (ICounterScheme)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                // The form is passed by ref, so the callee may replace the reference.
                // SetComboBoxes and the finally block then work on whatever form holds after this
                // call.
                UDFInitializator.InitializeUserFields(udoFactoryClass, ref form);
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
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {

            List<string> lstCmbNames = new List<string>(1);
            lstCmbNames.Add("TypeCmb");
            lstCmbNames.Add("UoMTypeCmb");
            lstCmbNames.Add("QcDocCmb");
            SAPbouiCOM.Items items = form.Items;
            try
            {
                // If a named item is missing or setting it fails, the exception ends the loop and
                // skips the remaining names. It reaches the catch in InitializeForm only after
                // items has been released.
                foreach (string s in lstCmbNames)
                {
                    SAPbouiCOM.Item item = items.Item(s);
                    SAPbouiCOM.ComboBox comboBox = item.Specific as SAPbouiCOM.ComboBox;
                    try
                    {
                        // Description-only expansion makes each listed combo box display the
                        // description of its entries rather than their values.
                        comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        // The combo box and item wrappers are released after every pass, newest
                        // first. The shared Items collection is released only once, after the
                        // whole loop.
                        Memory.ReleaseComObject(comboBox);
                        Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        [LogAspect(AttributeExclude = true)]
        internal class Controls
        {
            public Controls()
            {

            }
        }
        [LogAspect(AttributeExclude = true)]
        internal class DataSources
        {
            public DataSources()
            {

            }
            [LogAspect(AttributeExclude = true)]
            internal class UserDataSources
            {
                public UserDataSources()
                {

                }
                [LogAspect(AttributeExclude = true)]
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
