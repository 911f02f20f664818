/*
 * Prepares the costs comparison form as it opens. The form is frozen, a costs comparison document
 * object is created, and its user fields are applied to the form. Any error is shown to the user,
 * and the finally block then shows and unfreezes the form. The nested classes have no members.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison;

[LoadForm("DORBEFEN_CostsComp", "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml", ["DORBEFEN_OCMP"], RequiredLicenceType.Document, RequiredLicenceType.Costing)]
internal class CostsComparisonForm(SAPbouiCOM.Application application) : AbstractFormInitializer(application)
{
    public override void InitializeForm(SAPbouiCOM.Form form)
    {
        try
        {
            form.Freeze(true);

            // The `as` cast gives null instead of throwing when the created object is not an
            // ICostsComparison.
            var doc = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as CylaLia.ProcessForce.API.Documents.Costing.CostsComparison.ICostsComparison;
            UDFInitializator.InitializeUserFields(doc, ref form);
        }
        catch (Exception ex)
        {
            // The exception is reported and not rethrown, so the form still opens after a failed
            // setup.
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
        }
        finally
        {
            // This runs after success or failure, so the form is never left hidden or frozen.
            form.VisibleEx = true;
            form.Freeze(false);
        }
    }

    internal class Controls
    {
        internal class BatchSizes
        {
            internal class Columns
            {
            }
        }
    }

    internal class DataSources
    {
        internal class UserDataSources
        {
        }
    }

    internal class ChooseFromLists
    {
    }

    internal class ContextMenu
    {
    }
}
