/*
 * Registers the labour group screen under menu DORBEFEN_74 through LoadForm and forwards the
 * Application to AbstractFormInitializer. It is the only form in this set that does not override
 * InitializeForm, so the base class implementation applies. Its nested Controls, DataSources and
 * ChooseFromLists classes are empty.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Native;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms.ChooseFromList;

using SAPbouiCOM;
using CylaLia.Core.UI.Forms.Enums;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
    /// <summary>
    /// Form type uses the "CT_PC_" prefix, unlike the "DORBEFEN_" layout file name, and requires
    /// IntroProduction rather than InProduction.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[]
    {
        "DORBEFEN_74"

    }, RequiredLicenceType.IntroProduction, RequiredLicenceType.Regular)]
    class LabourGroupForm : AbstractFormInitializer
    {
        public LabourGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        #region REGION CONTROLS

        class Controls
        {
            class EditTexts
            {
            }

        }

        #endregion

        #region REGION: DATA SOURCES

        class DataSources
        {
            class DataTables
            {
            }

            class DbDataSources
            {
            }

            class UserDataSources
            {
            }
        }

        #endregion

        // Declared outside any region and, like the other nested classes, holds no members.
        class ChooseFromLists
        {
        }
    }
}
