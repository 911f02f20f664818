/*
 * Sets up the costs comparison form when it opens. The LoadForm attribute carries the form id, XML
 * layout path, object type code and two licence types. InitializeForm adds user-defined fields to
 * the form based on a newly created costs comparison document. The form stays frozen during that
 * work and is always shown and unfrozen afterwards.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Costing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.ValueObjects;
using CylaLia.ProcessForce.Model;
using CylaLia.ProcessForce.Model.Constraints;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    [LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", new string[] { "DORBEFEN_OCMP" }, RequiredLicenceType.Professional, RequiredLicenceType.CostAccounting)]
    class CostsComparisonForm : AbstractFormInitializer
    {
        public CostsComparisonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try 
            {
                // Freezing keeps the form from redrawing while user field controls are added; the
                // finally block releases it.
                form.Freeze(true);
                // The document serves here only as the source of user field definitions; the
                // as-cast gives null instead of throwing if the factory returns another type.
                var document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as global::CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison;
                CylaLia.ProcessForce.API.UI.Tools.UDFInitializator.InitializeUserFields(document, ref form);
            }
            catch (Exception ex)
            {
                // The error is shown and logged rather than rethrown, so control still reaches the
                // finally block.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This runs whether or not setup failed, so an error does not leave the form
                // hidden or frozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls() { }

            internal class BatchSizes
            {
                public BatchSizes() { }

                internal class Columns
                {
                    public Columns() { }
                }
            }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }

        internal class ContextMenu
        {
            public ContextMenu() { }
        }
    }
}
