/*
 * Maps a maintainable item record to the header table DORBEFEN_OMIT and to seven child line
 * tables, DORBEFEN_MIT1 through DORBEFEN_MIT7, as typed properties. No property keeps a field of
 * its own. Every column getter and setter, on the header and on each line class, forwards to the
 * base class's Get<T>() and Set(value), so any storage and conversion happens in UDOBean and
 * ChildBeans. The MaintainableItem constructor builds each child collection with itself as master
 * and registers it under a name. The read-only properties at the end hand out those same instances
 * through their interfaces, so line rows are reached through the header object that created them.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// The attribute passes sixteen ObjectTypes members as arguments, all naming this one class.
    /// Code that reads UDOObject sees every one of them, so adding or removing an argument changes
    /// which identifiers lead to MaintainableItem.
    /// </summary>
    [UDOObject(ObjectTypes.MaintainableItem, ObjectTypes.otMaintenanceItem, ObjectTypes.eMaintainableItem, ObjectTypes.otMaintanceItem, ObjectTypes.OT_MAINTENANCE_ITEM, ObjectTypes.DORBEFEN_MAINTAINABLE_ITEM, ObjectTypes.PlantMaintenanceItem, ObjectTypes.AssetMaintenanceItem, ObjectTypes.TemplateMaintenaceItem, ObjectTypes.DORBEFEN_OPMI, ObjectTypes.DORBEFEN_OMIT, ObjectTypes.UDO_M_MainItem, ObjectTypes.otMaintainableItem, ObjectTypes.assetMI, ObjectTypes.pf_MachineDefinition, ObjectTypes.PF_MAINIT)]
    public class MaintainableItem : UDOBean, IMaintainableItem
    {
        /// <summary>
        /// Each child field is readonly and assigned once in the constructor. The collection a
        /// caller gets from the matching property therefore stays the same object for the whole
        /// life of the header.
        /// </summary>
        private readonly EffectiveMeter effectiveMeters;
        private readonly MaintainableItemAttachments attachments;
        private readonly MaintainableItemActivities activities;
        private readonly Point points;
        private readonly Aspect aspects;
        private readonly AspectPoint aspectPoints;
        private readonly Condition conditions;

        /// <summary>
        /// The base constructor runs with the token first, so by the time the children are created,
        /// this is a constructed UDOBean that can be handed to them as master. Each collection is
        /// then stored from what RegisterChild returns. The name strings equal the public property
        /// names, for example "Points" for the Point collection held in points. Adding a child
        /// table takes a readonly field, a RegisterChild call here and an exposing property.
        /// </summary>
        public MaintainableItem(string token) : base(token)
        {
            effectiveMeters = RegisterChild(new EffectiveMeter(this), "EffectiveMeters");
            attachments = RegisterChild(new MaintainableItemAttachments(this), "Attachments");
            activities = RegisterChild(new MaintainableItemActivities(this), "Activities");
            points = RegisterChild(new Point(this), "Points");
            aspects = RegisterChild(new Aspect(this), "Aspects");
            aspectPoints = RegisterChild(new AspectPoint(this), "AspectPoints");
            conditions = RegisterChild(new Condition(this), "Conditions");
        }

        /// <summary>
        /// This is a constant UDO identifier, separate from the header table name that follows, so
        /// every instance refers to the same object definition.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_MainItem"; }
        }

        /// <summary>
        /// The header table is DORBEFEN_OMIT. The seven line classes below use DORBEFEN_MIT1 to
        /// DORBEFEN_MIT7 in the order they are registered in the constructor.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_OMIT"; }
        }

        /// <summary>
        /// In each header property below, T in Get&lt;T&gt;() equals the declared property type, so
        /// a property's type and its getter's type argument must be changed together.
        /// </summary>
        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_MIType { get { return Get<string>(); } set { Set(value); } }
        public string U_MIClass { get { return Get<string>(); } set { Set(value); } }
        public string U_MICategory { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// DateTime is a value type, so this property cannot hold null; an empty commission date
        /// cannot be expressed through it as null.
        /// </summary>
        public DateTime U_CommissionDate { get { return Get<DateTime>(); } set { Set(value); } }
        /// <summary>
        /// The parent maintainable item is held as a code and a name in separate columns. Nothing
        /// here keeps the name in step with the code.
        /// </summary>
        public string U_ParentMICode { get { return Get<string>(); } set { Set(value); } }
        public string U_ParentMIName { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Typed as MaintainableItemType, whose members carry the stored codes LN, SM, PN, AT and
        /// NS; mitNA is the NS member.
        /// </summary>
        public MaintainableItemType U_ParentMIType { get { return Get<MaintainableItemType>(); } set { Set(value); } }
        /// <summary>
        /// YesNoType flags; U_ParametersFreezed further down uses the same enum.
        /// </summary>
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Dependent { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_AssignedObjects { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        /// <summary>
        /// The resource is held as code, name and ResourceType, three independent columns.
        /// </summary>
        public string U_ResourceCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ResourceName { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.ResourceType U_ResourceType { get { return Get<CylaLia.ProcessForce.API.Enumerators.ResourceType>(); } set { Set(value); } }
        /// <summary>
        /// U_ItemType is the ItemType enum, whose members are tagged N, T and P; None is N.
        /// </summary>
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemName { get { return Get<string>(); } set { Set(value); } }
        public ItemType U_ItemType { get { return Get<ItemType>(); } set { Set(value); } }
        /// <summary>
        /// The equipment card and the fixed asset number and name are plain strings with no link
        /// checked here.
        /// </summary>
        public string U_EquipmentCard { get { return Get<string>(); } set { Set(value); } }
        public string U_FixedAssetNo { get { return Get<string>(); } set { Set(value); } }
        public string U_FixedAssetName { get { return Get<string>(); } set { Set(value); } }
        public string U_Branch { get { return Get<string>(); } set { Set(value); } }
        public string U_Department { get { return Get<string>(); } set { Set(value); } }
        public string U_AssignedBy { get { return Get<string>(); } set { Set(value); } }
        public string U_AssignedTo { get { return Get<string>(); } set { Set(value); } }
        public string U_DetailsFixAsset { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_MeterUnit and U_ReadingDocNo also exist under the same names on EffectiveMeter lines.
        /// Header and line values are separate columns in separate tables.
        /// </summary>
        public string U_MeterUnit { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_MaxValue is a non-nullable double, so zero is the lowest value the type itself gives
        /// for an unset maximum.
        /// </summary>
        public double U_MaxValue { get { return Get<double>(); } set { Set(value); } }
        public string U_ReadingDocNo { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_ParametersFreezed { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        /// <summary>
        /// The financial project and the five dimension strings match the names on the maintenance
        /// order header.
        /// </summary>
        public string U_FinancialProject { get { return Get<string>(); } set { Set(value); } }
        public string U_Dimension1 { get { return Get<string>(); } set { Set(value); } }
        public string U_Dimension2 { get { return Get<string>(); } set { Set(value); } }
        public string U_Dimension3 { get { return Get<string>(); } set { Set(value); } }
        public string U_Dimension4 { get { return Get<string>(); } set { Set(value); } }
        public string U_Dimension5 { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Each collection property returns the readonly field, typed as its interface. There is no
        /// setter, so callers can change lines but cannot replace a collection.
        /// </summary>
        public IEffectiveMeter EffectiveMeters
        {
            get { return effectiveMeters; }
        }

        public IMaintainableItemAttachments Attachments
        {
            get { return attachments; }
        }

        public IMaintainableItemActivities Activities
        {
            get { return activities; }
        }

        public IPoint Points
        {
            get { return points; }
        }

        public IAspect Aspects
        {
            get { return aspects; }
        }

        public IAspectPoint AspectPoints
        {
            get { return aspectPoints; }
        }

        public ICondition Conditions
        {
            get { return conditions; }
        }
    }

    /// <summary>
    /// This is the line collection for DORBEFEN_MIT1. Like every child class in this file, it
    /// derives from ChildBeans of its own interface and also implements that interface, so one
    /// object is both the collection and the holder of the column properties.
    /// </summary>
    public class EffectiveMeter : ChildBeans<IEffectiveMeter>, IEffectiveMeter
    {
        /// <summary>
        /// The masterBean is the owning header. In this file only the MaintainableItem constructor
        /// creates these collections, passing itself.
        /// </summary>
        public EffectiveMeter(UDOBean masterBean) : base(masterBean)
        {
        }

        /// <summary>
        /// Overriding TableName is what separates these rows from the other six line tables that
        /// share the same base class.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_MIT1"; }
        }

        public string U_EMType { get { return Get<string>(); } set { Set(value); } }
        public string U_TypeName { get { return Get<string>(); } set { Set(value); } }
        public string U_MeterUnit { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_Inherited is a YesNoType flag beside U_PhysicalMICode, which names another
        /// maintainable item by code.
        /// </summary>
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_Inherited { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
        public string U_PhysicalMICode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_EntryType uses the EntryType enum from the MeterReading namespace, not one from this
        /// folder.
        /// </summary>
        public CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType U_EntryType { get { return Get<CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType>(); } set { Set(value); } }
        /// <summary>
        /// U_AspectPointId has the same name as the id column on AspectPoint lines; nothing in this
        /// class checks that the id exists there.
        /// </summary>
        public string U_AspectPointId { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectPointDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_ReadingDocNo { get { return Get<string>(); } set { Set(value); } }
        public string U_MaintenanceOrder { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Attachment lines in DORBEFEN_MIT2 have the same four columns as the maintenance order's
    /// attachment lines: full path, path, file name and date.
    /// </summary>
    public class MaintainableItemAttachments : ChildBeans<IMaintainableItemAttachments>, IMaintainableItemAttachments
    {
        public MaintainableItemAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MIT2"; }
        }

        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_Path { get { return Get<string>(); } set { Set(value); } }
        public string U_FileName { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_AttDate is a non-nullable DateTime, as on the header.
        /// </summary>
        public DateTime U_AttDate { get { return Get<DateTime>(); } set { Set(value); } }
    }

    /// <summary>
    /// Activity lines in DORBEFEN_MIT3 hold a card code and a priority, matching the maintenance
    /// order's activity lines.
    /// </summary>
    public class MaintainableItemActivities : ChildBeans<IMaintainableItemActivities>, IMaintainableItemActivities
    {
        public MaintainableItemActivities(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MIT3"; }
        }

        public string U_CardCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Priority { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Point lines in DORBEFEN_MIT4 pair each code with a description column: point, point type,
    /// class and MESIP. All are free strings.
    /// </summary>
    public class Point : ChildBeans<IPoint>, IPoint
    {
        public Point(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MIT4"; }
        }

        public string U_PointId { get { return Get<string>(); } set { Set(value); } }
        public string U_PointDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_PointType { get { return Get<string>(); } set { Set(value); } }
        public string U_PointTypeDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ClassDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_MESIPCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MESIPDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_MESIPCategory { get { return Get<string>(); } set { Set(value); } }
        public string U_TechnologicalSetUp { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// These three columns name another maintainable item by code, class and category.
        /// </summary>
        public string U_LinkedMICode { get { return Get<string>(); } set { Set(value); } }
        public string U_LinkedMIClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_LinkedMICategory { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Aspect lines in DORBEFEN_MIT5 hold an aspect and its method, each with a class, plus a
    /// nominal value with its unit and limits on both sides.
    /// </summary>
    public class Aspect : ChildBeans<IAspect>, IAspect
    {
        public Aspect(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MIT5"; }
        }

        public string U_Aspect { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectClassDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_MethodCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MethodDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_MethodClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MethodClassDescription { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The nominal and limit values are non-nullable doubles, so these properties give no way
        /// to mark a limit as absent other than by a value. The class does not enforce any order
        /// between minimum and maximum values.
        /// </summary>
        public double U_NominalValue { get { return Get<double>(); } set { Set(value); } }
        public string U_Uom { get { return Get<string>(); } set { Set(value); } }
        public double U_MinExtreme { get { return Get<double>(); } set { Set(value); } }
        public double U_MinCritical { get { return Get<double>(); } set { Set(value); } }
        public double U_MinPreventive { get { return Get<double>(); } set { Set(value); } }
        /// <summary>
        /// Each side has three string columns, StdWO, PrevWO and ExtremeWO, stored beside the
        /// numeric limits. The Max side repeats the same pattern.
        /// </summary>
        public string U_MinStdWO { get { return Get<string>(); } set { Set(value); } }
        public string U_MinPrevWO { get { return Get<string>(); } set { Set(value); } }
        public string U_MinExtremeWO { get { return Get<string>(); } set { Set(value); } }
        public double U_MaxExtreme { get { return Get<double>(); } set { Set(value); } }
        public double U_MaxCritical { get { return Get<double>(); } set { Set(value); } }
        public double U_MaxPreventive { get { return Get<double>(); } set { Set(value); } }
        public string U_MaxStdWO { get { return Get<string>(); } set { Set(value); } }
        public string U_MaxPrevWO { get { return Get<string>(); } set { Set(value); } }
        public string U_MaxExtremeWO { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// AspectPoint lines in DORBEFEN_MIT6 carry the same nominal, unit and limit columns as Aspect
    /// lines, with a point id, a description and a date. They do not have the aspect and method
    /// class description columns.
    /// </summary>
    public class AspectPoint : ChildBeans<IAspectPoint>, IAspectPoint
    {
        public AspectPoint(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MIT6"; }
        }

        public string U_AspectPointId { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_Date is a non-nullable DateTime, like the other dates in this file.
        /// </summary>
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Aspect { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_MethodCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MethodClassCode { get { return Get<string>(); } set { Set(value); } }
        public double U_NominalValue { get { return Get<double>(); } set { Set(value); } }
        public string U_Uom { get { return Get<string>(); } set { Set(value); } }
        public double U_MinExtreme { get { return Get<double>(); } set { Set(value); } }
        public double U_MinCritical { get { return Get<double>(); } set { Set(value); } }
        public double U_MinPreventive { get { return Get<double>(); } set { Set(value); } }
        public string U_MinStdWO { get { return Get<string>(); } set { Set(value); } }
        public string U_MinPrevWO { get { return Get<string>(); } set { Set(value); } }
        public string U_MinExtremeWO { get { return Get<string>(); } set { Set(value); } }
        public double U_MaxExtreme { get { return Get<double>(); } set { Set(value); } }
        public double U_MaxCritical { get { return Get<double>(); } set { Set(value); } }
        public double U_MaxPreventive { get { return Get<double>(); } set { Set(value); } }
        public string U_MaxStdWO { get { return Get<string>(); } set { Set(value); } }
        public string U_MaxPrevWO { get { return Get<string>(); } set { Set(value); } }
        public string U_MaxExtremeWO { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// These point columns use the same names as Point lines; U_MESRWID exists only on this
        /// class.
        /// </summary>
        public string U_PointId { get { return Get<string>(); } set { Set(value); } }
        public string U_PointDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_PointType { get { return Get<string>(); } set { Set(value); } }
        public string U_PointTypeDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_MESRWID { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>
    /// Condition lines in DORBEFEN_MIT7 combine a point type, an aspect and a condition. Each has a
    /// description, and the condition also has a class.
    /// </summary>
    public class Condition : ChildBeans<ICondition>, ICondition
    {
        public Condition(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MIT7"; }
        }

        public string U_PointType { get { return Get<string>(); } set { Set(value); } }
        public string U_PointTypeDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_Aspect { get { return Get<string>(); } set { Set(value); } }
        public string U_AspectDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_Condition { get { return Get<string>(); } set { Set(value); } }
        public string U_ConditionDescription { get { return Get<string>(); } set { Set(value); } }
        public string U_ConditionClass { get { return Get<string>(); } set { Set(value); } }
    }
}
