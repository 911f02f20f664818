using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Finds the document with the DocEntry given on its screen already open (the order screen showing it again).</summary>
        public static Form OpenDocumentForm(Form form, object docEntry, ObjectTypes objectType)
        {
            return OpenMasterDataForm(form, docEntry);
        }
    }

    // The screens the manufacturing order screen opens by their ids (ObjectId): a form type where it compares or numbers
    // by it, a menu entry where it opens the screen.
    public static class ManufacturingOrderTypes
    {
        /// <summary>The order's form type and object code.</summary>
        public const string ObjectId = "DORBEFEN_ManufacOrd";
    }

    public static class RevisionTypes
    {
        /// <summary>The item details screen, where an item's revisions are kept (its link opens the item's details, as the order's other handler piece does).</summary>
        public const string ObjectId = "DORBEFEN_1";
    }

    public static class TechnologyTypes
    {
        /// <summary>The bill of materials screen (the order's BOM link; its other handler piece opens the bill too).</summary>
        public const string ObjectId = "DORBEFEN_2";
    }

    public static class YieldFormulaTypes
    {
        /// <summary>The actual yield formula screen.</summary>
        public const string ObjectId = "DORBEFEN_ACTYFrm";
    }

    public static class ManufacturingOrderRelationsType
    {
        /// <summary>The manufacturing order relations screen (its menu entry).</summary>
        public const string ObjectId = "DORBEFEN_OMAR";
    }

    public static class ResourcesKeys
    {
        /// <summary>The key under which a screen keeps the object it was opened for (the yield formula screen reads "UDO").</summary>
        public const string UDO = "UDO";
    }
}
