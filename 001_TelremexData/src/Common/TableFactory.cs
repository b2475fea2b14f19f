/*
 * Uses reflection to recognise table entity types by their TableAttribute, to pick the column
 * fields that identify a row, and to collect the related entity objects held in an instance's
 * relation fields. The column and relation field maps come from GetColumnFieldInfos and
 * GetRelationFieldInfos, which the class calls but does not declare. UpdateRelatedTablesStatus
 * gathers the related objects, optionally filtered by their TableStatus property, and writes a
 * provider name and connection string onto each one. Insert and Update copy a row's column values
 * into a statement's schema object before executing the statement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Telremex.Data.Common
{
    public class TableFactory : DataEntityFactoryBase
    {
        protected internal TableFactory()
        {
        }

        #region types and tables
        /// <summary>
        /// A type counts as a table when a TableAttribute is declared directly on it; passing false
        /// means attributes declared on base classes are not looked at. A null type gives false.
        /// </summary>
        public virtual bool IsValidType(Type tableType)
        {
            bool valid = false;

            if (tableType != null)
            {
                object[] attrs = tableType.GetCustomAttributes(typeof(TableAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    valid = true;
                }
                else
                {
                    // Fallback scan over every attribute declared on the type, taking the first
                    // one that is a TableAttribute.
                    attrs = tableType.GetCustomAttributes(false);

                    foreach (object attr in attrs)
                    {
                        if (attr is TableAttribute)
                        {
                            valid = true;

                            break;
                        }
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Tests the instance's runtime type, so a null instance gives false.
        /// </summary>
        public virtual bool IsValidType(object table)
        {
            bool valid = false;

            if (table != null)
            {
                valid = IsValidType(table.GetType());
            }

            return valid;
        }

        /// <summary>
        /// Support is the same test as validity, so an override of IsValidType also changes both
        /// IsSupported overloads.
        /// </summary>
        public virtual bool IsSupported(Type tableType)
        {
            return IsValidType(tableType);
        }

        public virtual bool IsSupported(object table)
        {
            return IsValidType(table);
        }
        #endregion

        #region get columns/properties
        /// <summary>
        /// Returns the primary-key columns in the dictionary's enumeration order; a null dictionary
        /// yields an empty array rather than null.
        /// </summary>
        internal ColumnFieldInfo[] GetKeyColumns(Dictionary<string, ColumnFieldInfo> columns)
        {
            List<ColumnFieldInfo> keys = new List<ColumnFieldInfo>();

            if (columns != null)
            {
                foreach (ColumnFieldInfo field in columns.Values)
                {
                    if (field.PrimaryKey)
                    {
                        keys.Add(field);
                    }
                }
            }

            return keys.ToArray();
        }

        internal ColumnFieldInfo[] GetUniqueColumns(Dictionary<string, ColumnFieldInfo> columns)
        {
            List<ColumnFieldInfo> uniques = new List<ColumnFieldInfo>();

            if (columns != null)
            {
                foreach (ColumnFieldInfo field in columns.Values)
                {
                    if (field.UniqueKey)
                    {
                        uniques.Add(field);
                    }
                }
            }

            return uniques.ToArray();
        }

        /// <summary>
        /// Chooses the columns that identify a row: primary keys if there are any, else unique
        /// keys, else every column. For Id (primary key), Email (unique) and Name it returns [Id];
        /// with no primary key it returns [Email]; with neither flag set on any column it returns
        /// all three.
        /// </summary>
        internal ColumnFieldInfo[] GetTableColumns(Dictionary<string, ColumnFieldInfo> columns)
        {
            ColumnFieldInfo[] table = GetKeyColumns(columns);

            if (table.Length > 0)
            {
                return table;
            }

            table = GetUniqueColumns(columns);

            if (table.Length > 0)
            {
                return table;
            }

            // Reached only when no column carries either flag, or when columns is null, which
            // gives an empty array.
            List<ColumnFieldInfo> full = new List<ColumnFieldInfo>();

            if (columns != null)
            {
                foreach (ColumnFieldInfo field in columns.Values)
                {
                    full.Add(field);
                }
            }

            return full.ToArray();
        }
        #endregion

        #region foreign columns
        /// <summary>
        /// Collects the current value of each relation field on the instance, nulls included, in
        /// the order GetRelationFieldInfos enumerates them.
        /// </summary>
        internal object[] GetForeignValues(object table)
        {
            ArrayList values = new ArrayList();

            if (table != null)
            {
                Dictionary<string, RelationFieldInfo> fields = GetRelationFieldInfos(table);

                foreach (RelationFieldInfo field in fields.Values)
                {
                    values.Add(field.FieldInfo.GetValue(table));
                }
            }

            return values.ToArray();
        }

        /// <summary>
        /// Like the overload above, but drops null values and keeps only related objects whose
        /// TableStatus property reads as the given status; objects without a readable status are
        /// skipped.
        /// </summary>
        internal object[] GetForeignValues(object table, TableStatus status)
        {
            ArrayList values = new ArrayList();

            if (table != null)
            {
                Dictionary<string, RelationFieldInfo> fields = GetRelationFieldInfos(table);
                object value = null;
                TableStatus? valid;

                foreach (RelationFieldInfo field in fields.Values)
                {
                    value = field.FieldInfo.GetValue(table);

                    if (value != null)
                    {
                        valid = GetFieldValue(value);

                        if (valid.HasValue && valid.Value == status)
                        {
                            values.Add(value);
                        }
                    }
                }
            }

            return values.ToArray();
        }

        /// <summary>
        /// Reads a public property named TableStatus by reflection and returns its value only when
        /// the runtime value is exactly the TableStatus enum; a missing property, a null value or a
        /// value of another type gives null.
        /// </summary>
        internal TableStatus? GetFieldValue(object value)
        {
            if (value != null)
            {
                PropertyInfo property = value.GetType().GetProperty("TableStatus");

                if (property != null)
                {
                    object item = property.GetValue(value, null);

                    if (item != null && item.GetType().Equals(typeof(TableStatus)))
                    {
                        return new TableStatus?((TableStatus)item);
                    }
                }
            }

            return null;
        }
        #endregion

        #region operations
        /// <summary>
        /// Writes the provider name and connection string onto every related object of a table
        /// instance. Returns true whenever state is a valid table type, even when it holds no
        /// related objects.
        /// </summary>
        internal bool UpdateRelatedTablesStatus(object state, ProviderName providerName, string connectionString)
        {
            bool update = false;

            if (IsValidType(state))
            {
                object[] entities = GetForeignValues(state);

                if (entities != null)
                {
                    foreach (object item in entities)
                    {
                        SetDatabaseProvider(item, providerName);
                        SetUpDataProvider(item, connectionString);
                    }

                    update = true;
                }
            }

            return update;
        }

        /// <summary>
        /// Same as the overload above, limited to related objects whose TableStatus equals status.
        /// </summary>
        internal bool UpdateRelatedTablesStatus(object state, TableStatus status, ProviderName providerName, string connectionString)
        {
            bool update = false;

            if (IsValidType(state))
            {
                object[] entities = GetForeignValues(state, status);

                if (entities != null)
                {
                    foreach (object item in entities)
                    {
                        SetDatabaseProvider(item, providerName);
                        SetUpDataProvider(item, connectionString);
                    }

                    update = true;
                }
            }

            return update;
        }

        /// <summary>
        /// Sets a public property named ProviderName when the object has one; objects without it
        /// are left unchanged. The property must accept a ProviderName value.
        /// </summary>
        internal void SetDatabaseProvider(object table, ProviderName providerName)
        {
            if (table != null)
            {
                PropertyInfo property = table.GetType().GetProperty("ProviderName");

                if (property != null)
                {
                    property.SetValue(table, providerName, null);
                }
            }
        }

        /// <summary>
        /// Same pattern as SetDatabaseProvider, for a ConnectionString property.
        /// </summary>
        internal void SetUpDataProvider(object table, string connectionString)
        {
            if (table != null)
            {
                PropertyInfo property = table.GetType().GetProperty("ConnectionString");

                if (property != null)
                {
                    property.SetValue(table, connectionString, null);
                }
            }
        }
        #endregion

        #region check table type
        /// <summary>
        /// Like IsValidType(Type), but also hands back the first matching TableAttribute; attr is
        /// null whenever false is returned.
        /// </summary>
        internal virtual bool IsValidType(Type type, out TableAttribute attr)
        {
            bool valid = false;
            attr = null;

            if (type != null)
            {
                object[] attrs = type.GetCustomAttributes(typeof(TableAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    attr = attrs[0] as TableAttribute;
                    valid = true;
                }
                else
                {
                    attrs = type.GetCustomAttributes(false);

                    foreach (object value in attrs)
                    {
                        if (value is TableAttribute)
                        {
                            attr = value as TableAttribute;
                            valid = true;

                            break;
                        }
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Resolves the instance's runtime type; a null instance leaves attr null and returns
        /// false.
        /// </summary>
        internal virtual bool IsValidType(object table, out TableAttribute attr)
        {
            bool valid = false;
            attr = null;

            if (table != null)
            {
                valid = IsValidType(table.GetType(), out attr);
            }

            return valid;
        }
        #endregion

        /// <summary>
        /// Copies the column values of a row's schema object into the statement's own schema
        /// object, field by field, and runs the INSERT. Returns the number of rows affected.
        /// </summary>
        internal virtual int Insert(InsertInto insertInto, object data)
        {
            CopyColumnValues(((IInsertInto)insertInto).Table.DataSchema, data);
            return insertInto.Execute();
        }

        /// <summary>
        /// Copies the column values of a row's schema object into the statement's own schema
        /// object, field by field, and runs the UPDATE. Returns the number of rows affected.
        /// </summary>
        internal virtual int Update(Update update, object data)
        {
            CopyColumnValues(((IUpdate)update).Table.DataSchema, data);
            return update.Execute();
        }

        /// <summary>
        /// Copies Value from each Column held in source's column fields into the Column at the same
        /// field of target, keeping target's own Column objects. The field infos are looked up from
        /// source, and FieldInfo.GetValue needs target to be an instance of each field's declaring
        /// type. A field that is null on either side is skipped.
        /// </summary>
        private void CopyColumnValues(object target, object source)
        {
            // Copying an object onto itself would change nothing, so the method returns early.
            if (target == null || source == null || ReferenceEquals(target, source))
            {
                return;
            }
            foreach (ColumnFieldInfo field in GetColumnFieldInfos(source).Values)
            {
                Column sourceColumn = field.FieldInfo.GetValue(source) as Column;
                Column targetColumn = field.FieldInfo.GetValue(target) as Column;
                if (sourceColumn != null && targetColumn != null)
                {
                    targetColumn.Value = sourceColumn.Value;
                }
            }
        }
    }
}
