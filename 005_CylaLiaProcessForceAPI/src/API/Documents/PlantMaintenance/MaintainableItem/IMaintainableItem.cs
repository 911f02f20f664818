/*
 * Declares the maintainable item header and its seven line collections, which sit on tables
 * DORBEFEN_MIT1 to MIT7. Other beans read these tables directly: MESInspectionPoint looks up and
 * guards its code in the point lines, and inspection readings take their limits from the aspect
 * point lines by Code and U_AspectPointId. IAspect and ICondition here share their names with the
 * inspection header interfaces in other namespaces.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem
{
    /// <summary>Maintainable item (UDO DORBEFEN_MainItem, header DORBEFEN_OMIT).</summary>
    public interface IMaintainableItem : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        string U_MIType { get; set; }
        string U_MIClass { get; set; }
        string U_MICategory { get; set; }
        DateTime U_CommissionDate { get; set; }
        /// <summary>
        /// Parent code, name and type are three independent fields, so this interface does not keep
        /// them consistent with each other.
        /// </summary>
        string U_ParentMICode { get; set; }
        string U_ParentMIName { get; set; }
        MaintainableItemType U_ParentMIType { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Dependent { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_AssignedObjects { get; set; }
        string U_ResourceCode { get; set; }
        string U_ResourceName { get; set; }
        CylaLia.ProcessForce.API.Enumerators.ResourceType U_ResourceType { get; set; }
        string U_ItemCode { get; set; }
        string U_RevisionCode { get; set; }
        string U_ItemName { get; set; }
        ItemType U_ItemType { get; set; }
        string U_EquipmentCard { get; set; }
        string U_FixedAssetNo { get; set; }
        string U_FixedAssetName { get; set; }
        string U_Branch { get; set; }
        string U_Department { get; set; }
        string U_AssignedBy { get; set; }
        string U_AssignedTo { get; set; }
        string U_DetailsFixAsset { get; set; }
        string U_MeterUnit { get; set; }
        double U_MaxValue { get; set; }
        string U_ReadingDocNo { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_ParametersFreezed { get; set; }
        string U_FinancialProject { get; set; }
        string U_Dimension1 { get; set; }
        string U_Dimension2 { get; set; }
        string U_Dimension3 { get; set; }
        string U_Dimension4 { get; set; }
        string U_Dimension5 { get; set; }
        string U_Remarks { get; set; }
        /// <summary>
        /// The seven collection properties are get-only, so callers work with the objects the item
        /// provides and cannot replace them with their own.
        /// </summary>
        IEffectiveMeter EffectiveMeters { get; }
        IMaintainableItemAttachments Attachments { get; }
        IMaintainableItemActivities Activities { get; }
        IPoint Points { get; }
        /// <summary>
        /// Resolves to the IAspect below, the maintainable item's aspect lines, not
        /// Inspection.Aspect.IAspect.
        /// </summary>
        IAspect Aspects { get; }
        IAspectPoint AspectPoints { get; }
        /// <summary>
        /// Resolves to the ICondition below, the condition lines, not
        /// Inspection.Condition.ICondition.
        /// </summary>
        ICondition Conditions { get; }
    }

    /// <summary>EffectiveMeters lines (table DORBEFEN_MIT1); as a collection, the current line.</summary>
    public interface IEffectiveMeter : IUDOChildBean, IEnumerable<IEffectiveMeter>
    {
        /// <summary>
        /// Beside the type code, the line has its own type name, meter unit and entry type columns,
        /// matching fields IEffectiveMeterType declares with the same types.
        /// </summary>
        string U_EMType { get; set; }
        string U_TypeName { get; set; }
        string U_MeterUnit { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Inherited { get; set; }
        string U_PhysicalMICode { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType U_EntryType { get; set; }
        string U_AspectPointId { get; set; }
        string U_AspectPointDescription { get; set; }
        string U_ReadingDocNo { get; set; }
        string U_MaintenanceOrder { get; set; }
    }

    /// <summary>Attachments lines (table DORBEFEN_MIT2); as a collection, the current line.</summary>
    public interface IMaintainableItemAttachments : IUDOChildBean, IEnumerable<IMaintainableItemAttachments>
    {
        string U_FullPath { get; set; }
        string U_Path { get; set; }
        string U_FileName { get; set; }
        DateTime U_AttDate { get; set; }
    }

    /// <summary>Activities lines (table DORBEFEN_MIT3); as a collection, the current line.</summary>
    public interface IMaintainableItemActivities : IUDOChildBean, IEnumerable<IMaintainableItemActivities>
    {
        string U_CardCode { get; set; }
        string U_Priority { get; set; }
    }

    /// <summary>Points lines (table DORBEFEN_MIT4); as a collection, the current line.</summary>
    public interface IPoint : IUDOChildBean, IEnumerable<IPoint>
    {
        string U_PointId { get; set; }
        string U_PointDescription { get; set; }
        string U_PointType { get; set; }
        string U_PointTypeDescription { get; set; }
        string U_ClassCode { get; set; }
        string U_ClassDescription { get; set; }
        string U_MESIPCode { get; set; }
        string U_MESIPDescription { get; set; }
        string U_MESIPCategory { get; set; }
        string U_TechnologicalSetUp { get; set; }
        string U_LinkedMICode { get; set; }
        string U_LinkedMIClassCode { get; set; }
        string U_LinkedMICategory { get; set; }
    }

    /// <summary>Aspects lines (table DORBEFEN_MIT5); as a collection, the current line.</summary>
    public interface IAspect : IUDOChildBean, IEnumerable<IAspect>
    {
        /// <summary>
        /// Has the same limit and template columns as the aspect point lines, but reading
        /// evaluation queries only the aspect point lines.
        /// </summary>
        string U_Aspect { get; set; }
        string U_AspectDescription { get; set; }
        string U_AspectClassCode { get; set; }
        string U_AspectClassDescription { get; set; }
        string U_MethodCode { get; set; }
        string U_MethodDescription { get; set; }
        string U_MethodClassCode { get; set; }
        string U_MethodClassDescription { get; set; }
        double U_NominalValue { get; set; }
        string U_Uom { get; set; }
        double U_MinExtreme { get; set; }
        double U_MinCritical { get; set; }
        double U_MinPreventive { get; set; }
        string U_MinStdWO { get; set; }
        string U_MinPrevWO { get; set; }
        string U_MinExtremeWO { get; set; }
        double U_MaxExtreme { get; set; }
        double U_MaxCritical { get; set; }
        double U_MaxPreventive { get; set; }
        string U_MaxStdWO { get; set; }
        string U_MaxPrevWO { get; set; }
        string U_MaxExtremeWO { get; set; }
    }

    /// <summary>AspectPoints lines (table DORBEFEN_MIT6); as a collection, the current line.</summary>
    public interface IAspectPoint : IUDOChildBean, IEnumerable<IAspectPoint>
    {
        /// <summary>
        /// Together with the line table's Code column, this id is the key
        /// SetTemplateMaintenanceOrderProperties uses to find the limits for a reading's
        /// U_AspectPointId.
        /// </summary>
        string U_AspectPointId { get; set; }
        string U_Description { get; set; }
        DateTime U_Date { get; set; }
        string U_Aspect { get; set; }
        string U_AspectDescription { get; set; }
        string U_MethodCode { get; set; }
        string U_MethodClassCode { get; set; }
        double U_NominalValue { get; set; }
        string U_Uom { get; set; }
        /// <summary>
        /// A value below MinExtreme gives MX, or below MinCritical MS, or below MinPreventive MP,
        /// and a limit of 0 is not checked; with limits 10, 20 and 30, a value of 15 fails 15 &lt;
        /// 10, passes 15 &lt; 20 and gives MS with the U_MinStdWO template.
        /// </summary>
        double U_MinExtreme { get; set; }
        double U_MinCritical { get; set; }
        double U_MinPreventive { get; set; }
        /// <summary>
        /// Template per lower level: MinExtremeWO for MX, MinStdWO for MS and MinPrevWO for MP; the
        /// reading copies the matching one into U_TemplateMainOrder.
        /// </summary>
        string U_MinStdWO { get; set; }
        string U_MinPrevWO { get; set; }
        string U_MinExtremeWO { get; set; }
        /// <summary>
        /// Upper limits are checked only after all three lower ones fail, in the order MaxExtreme
        /// (XX), MaxCritical (XS), MaxPreventive (XP), and a 0 limit is skipped again; with only
        /// MaxPreventive set to 80, a value of 85 gives XP with the U_MaxPrevWO template.
        /// </summary>
        double U_MaxExtreme { get; set; }
        double U_MaxCritical { get; set; }
        double U_MaxPreventive { get; set; }
        /// <summary>
        /// Template per upper level: MaxExtremeWO for XX, MaxStdWO for XS and MaxPrevWO for XP.
        /// </summary>
        string U_MaxStdWO { get; set; }
        string U_MaxPrevWO { get; set; }
        string U_MaxExtremeWO { get; set; }
        string U_PointId { get; set; }
        string U_PointDescription { get; set; }
        string U_PointType { get; set; }
        string U_PointTypeDescription { get; set; }
        string U_MESRWID { get; set; }
    }

    /// <summary>Conditions lines (table DORBEFEN_MIT7); as a collection, the current line.</summary>
    public interface ICondition : IUDOChildBean, IEnumerable<ICondition>
    {
        /// <summary>
        /// Each line pairs a point type, an aspect and a condition, each with a description column;
        /// U_ConditionClass has no description column.
        /// </summary>
        string U_PointType { get; set; }
        string U_PointTypeDescription { get; set; }
        string U_Aspect { get; set; }
        string U_AspectDescription { get; set; }
        string U_Condition { get; set; }
        string U_ConditionDescription { get; set; }
        string U_ConditionClass { get; set; }
    }
}
