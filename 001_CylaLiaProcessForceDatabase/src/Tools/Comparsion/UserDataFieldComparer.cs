/*
 * Finds user-defined fields that exist on one table but are absent, by name, from another. Compare
 * first reloads both field lists through a single system query keyed by the token and the two
 * table names, sorting each row by its Table column. It then returns copies of the first table's
 * fields that no second-table field matches by name.
 */
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Queries.SystemQueries;

namespace CylaLia.ProcessForce.Database.Tools.Comparsion
{
  class UserDataFieldComparer
  {
    string _token;
    readonly string _table1;
    readonly string _table2;
    List<UserDataField> _fields1;
    List<UserDataField> _fields2;

    public UserDataFieldComparer(string token, string table1, string table2)
    {
      _token = token;
      _table1 = table1;
      _table2 = table2;
    }

    void InitializeUserDataFields()
    {
      _fields1=new List<UserDataField>();
      _fields2 = new List<UserDataField>();

      using (var recordset = new BaseSystemQueries().GetUserDataFieldsToCompare(_token, _table1, _table2))
      {
        var count = recordset.RecordCount;

        // With no rows, both lists stay empty, and Compare returns an empty list.
        if (count == 0)
        {
          return;
        }

        for (int i = 0; i < count; i++)
        {
          var table = recordset.Fields.Item("Table").Value;
          var name = recordset.Fields.Item("Name").Value;
          var desc = recordset.Fields.Item("Description").Value;
          var type = recordset.Fields.Item("Type").Value;
          var subType = recordset.Fields.Item("SubType").Value;
          var size = recordset.Fields.Item("Size").Value;
          var defValue = recordset.Fields.Item("DefaultValue").Value;
          var isMandatory = recordset.Fields.Item("IsMandatory").Value;

          var field = new UserDataField(name, desc, type, subType, size, defValue, isMandatory);

          // Any row whose Table is not _table1 goes to the second list.
          if (table == _table1)
            _fields1.Add(field);
          else
            _fields2.Add(field);

          // Advancing here is required, or every pass would read the same row.
          recordset.MoveNext();
        }
      }
    }

    public List<UserDataField> Compare()
    {
      // The lists are rebuilt on each call, so Compare always reflects the current database state.
      InitializeUserDataFields();

      if (_fields1.Count == 0)
        return new List<UserDataField>();

      // When the second table has no fields, every first-table field counts as missing. This
      // branch returns the same instances, not clones.
      if (_fields2.Count == 0)
        return new List<UserDataField>(_fields1);

      List<UserDataField> diffrences = new List<UserDataField>();

      // Example: if table1 holds A, B, C and table2 holds B, D, then A and C have no name match,
      // so clones of A and C are returned and D is ignored.
      foreach (var field in _fields1)
      {
        var item = _fields2.Where(x => x.Equals(field)).FirstOrDefault();
        if (item == null)
          diffrences.Add(field.Clone());
      }

      return diffrences;
    }
  }
}
