/*
 * Prepares the costs comparison form when it loads. The LoadForm attribute ties the form
 * identifier to its XML layout, one object type and two licence types. InitializeForm freezes the
 * form, fills its user-defined fields from a newly created costs comparison document, then shows
 * and unfreezes it. Any setup error is registered and displayed through ExceptionHandler, and the
 * finally block still shows the form.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostsComparison
{
    [LoadForm(
        "DORBEFEN_CostsComp",
        "UI/Forms/Custom/Costing/CostsComparison/CostsComparisonForm.xml",
        new[] { "DORBEFEN_OCMP" },
       RequiredLicenceType.Professional,
       RequiredLicenceType.Manufacturing)]
    internal class CostsComparisonForm : AbstractFormInitializer
    {
        #region Constructors

        public CostsComparisonForm(Application application) : base(application)
        {
        }

        #endregion

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is created with an empty first argument and cast with as, so a
                // result that is not an ICostsComparison reaches the initializer as null; form is
                // passed by ref, so the finally block acts on whatever form the call leaves in the
                // variable.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as API.Documents.Costing.CostsComparison.ICostsComparison, ref form);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // This runs even after a failed setup, so the form is always made visible and
                // redraw resumes.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        #region UIControlHelperClasses

internal class Controls{
public Controls(){}
internal class BatchSizes{
public BatchSizes(){}
internal class Columns{
public Columns(){}}}
}

internal class DataSources{
public DataSources(){}
internal class UserDataSources
{
    public UserDataSources() { }
}
}
internal class ChooseFromLists{
public ChooseFromLists(){}
}
internal class ContextMenu{
public ContextMenu(){}
}
        #endregion
    }
}
