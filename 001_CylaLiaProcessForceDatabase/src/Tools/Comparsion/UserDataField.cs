/*
 * Holds one user-defined field's metadata as read from the database, converting raw type and
 * subtype codes into FieldType and FieldSubType when constructed. It can copy itself or build a
 * TableCustomField for a named table.
 */
using System;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tools.Comparsion
{
  public class UserDataField : IEquatable<UserDataField>
  {
    public string Name { get; set; }

    public string Description { get; set; }

    public FieldType Type { get; set; }

    public FieldSubType SubType { get; set; }

    public int Size { get; set; }

    public string DefaultValue { get; set; }

    public bool IsMandatory { get; set; }

    public UserDataField(string name, string description, string type, string subType, int size, string defaultValue, string isMandatory)
    {
      Name = name;
      Description = description;
      Type = FieldType.Convert(type);
      SubType = FieldSubType.Convert(subType);
      Size = size;
      DefaultValue = defaultValue;
      // Only the exact string "Y" sets IsMandatory. Any other value, including "y" or null, gives
      // false.
      IsMandatory = isMandatory == "Y" ? true : false;
    }

    /// <summary>
    /// Identity is the field name alone, so fields with the same name but a different type or size
    /// compare equal.
    /// </summary>
    public bool Equals(UserDataField other)
    {
      if (this.Name == other.Name)
        return true;

      return false;
    }

    /// <summary>
    /// Builds the copy by feeding the stored codes back through the constructor, turning
    /// IsMandatory back into "Y" or "N".
    /// </summary>
    public UserDataField Clone()
    {
      return new UserDataField(Name, Description, Type.Value, SubType.Value, Size, DefaultValue, IsMandatory ? "Y" : "N");
    }

    public ICustomField Convert(string table)
    {
      ICustomField field = new TableCustomField();
      field.SetTableName(table);
      field.SetName(Name);
      field.SetDescription(Description);
      field.SetType(FieldType.Convert(Type));
      field.SetSubType(FieldSubType.Convert(SubType));
      field.EditSize = Size;
      field.DefaultValue = DefaultValue;

      return field;
    }
  }
}
