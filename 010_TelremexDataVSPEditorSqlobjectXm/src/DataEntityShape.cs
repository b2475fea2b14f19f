/*
 * Represents a diagram shape that refers to a table, function or stored procedure by database ID,
 * schema and name, and finds the actual object on demand from the parent diagram's root database.
 * The identifying properties are serialized as XML attributes and raise changing and changed
 * notifications. Changing the database ID, schema, name or model discards any cached object, so
 * the next read of tableShape, functionShape or procedureShape searches again. Assigning one of
 * those internal object properties copies its identity into the fields directly, without
 * notifications, and sets the model to match.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Telremex;
using Telremex.Data;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// 数据实体形状类。
    /// </summary>
    public class DataEntityShape : ShapeBase
    {
        private DataEntityShapeModel model;
        /// <summary>
        /// Cached lookup results; null means not yet found, not found, or invalidated by an
        /// identity change.
        /// </summary>
        private Table table;
        private Function function;
        private Procedure procedure;
        /// <summary>
        /// Identity fields start empty rather than null, so the Equals calls in the setters have an
        /// instance to call on, and the Find methods return null until ID and name are set.
        /// </summary>
        private string databaseID = string.Empty;
        private string databaseName = string.Empty;
        private string schema = string.Empty;
        private string name = string.Empty;
        /// <summary>
        /// 数据库标识属性。
        /// </summary>
        [XmlAttribute()]
        public string DatabaseID
        {
            get
            {
                return databaseID;
            }
            set
            {
                // The comparison ignores case, so changing "db1" to "DB1" is treated as no change:
                // the old text is kept and no notification is raised.
                if (!databaseID.Equals(value, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    NotifyPropertyChanging("DatabaseID");
                    databaseID = value;
                    // The cached objects were found under the old ID, so they are dropped to force
                    // a new lookup.
                    table = null;
                    function = null;
                    procedure = null;
                    NotifyPropertyChanged("DatabaseID");
                }
            }
        }

        /// <summary>
        /// 数据库名属性。
        /// </summary>
        [XmlAttribute()]
        public string DatabaseName
        {
            get
            {
                return databaseName;
            }
            set
            {
                // The lookups use only DatabaseID, so a name change leaves the cached objects in
                // place.
                if (!databaseName.Equals(value, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    NotifyPropertyChanging("DatabaseName");
                    databaseName = value;
                    NotifyPropertyChanged("DatabaseName");
                }
            }
        }

        /// <summary>
        /// 架构名属性。
        /// </summary>
        [XmlAttribute()]
        public string Schema
        {
            get
            {
                return schema;
            }
            set
            {
                // Unlike the database ID, this is an ordinal comparison, so a change in letter
                // case alone counts as a change and clears the caches.
                if (schema != value)
                {
                    NotifyPropertyChanging("Schema");
                    schema = value;
                    table = null;
                    function = null;
                    procedure = null;
                    NotifyPropertyChanged("Schema");
                }
            }
        }

        /// <summary>
        /// 名称属性。
        /// </summary>
        [XmlAttribute()]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name != value)
                {
                    NotifyPropertyChanging("Name");
                    name = value;
                    table = null;
                    function = null;
                    procedure = null;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// 实体模型属性。
        /// </summary>
        [XmlAttribute()]
        public DataEntityShapeModel Model
        {
            get
            {
                return model;
            }
            set
            {
                // After a model switch, the getter matching the new model performs a fresh search.
                if (model != value)
                {
                    NotifyPropertyChanging("Model");
                    model = value;
                    table = null;
                    function = null;
                    procedure = null;
                    NotifyPropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// 数据表格形状。
        /// </summary>
        internal Table tableShape
        {
            get
            {
                // The lookup runs only when Model is Table; under another model this returns
                // whatever is cached, which is null unless set through the setter. A failed lookup
                // leaves null, so every later read retries.
                if (table == null && Model == DataEntityShapeModel.Table)
                {
                    table = FindTable();
                }
                return table;
            }
            set
            {
                // Assigning writes the backing fields directly, bypassing the public setters, so
                // no notifications are raised and the function and procedure caches are not
                // cleared. Assigning null only clears this cache and keeps the identity.
                if (table != value)
                {
                    table = value;
                    if (table != null)
                    {
                        databaseID = table.Database.ID;
                        databaseName = table.Database.Name;
                        schema = table.Schema;
                        name = table.Name;
                        model = DataEntityShapeModel.Table;
                    }
                }
            }
        }

        /// <summary>
        /// 函数形状。
        /// </summary>
        internal Function functionShape
        {
            get
            {
                // Lazily resolved the same way as the table, but only when Model is Function.
                if (function == null && Model == DataEntityShapeModel.Function)
                {
                    function = FindFunction();
                }
                return function;
            }
            set
            {
                // As with the table setter, this overwrites identity and model silently.
                if (function != value)
                {
                    function = value;
                    if (function != null)
                    {
                        databaseID = function.Database.ID;
                        databaseName = function.Database.Name;
                        schema = function.Schema;
                        name = function.Name;
                        model = DataEntityShapeModel.Function;
                    }
                }
            }
        }

        /// <summary>
        /// 存储过程形状。
        /// </summary>
        internal Procedure procedureShape
        {
            get
            {
                // Lazily resolved only when Model is Procedure; a null result is retried on the
                // next read.
                if (procedure == null && Model == DataEntityShapeModel.Procedure)
                {
                    procedure = FindProcedure();
                }
                return procedure;
            }
            set
            {
                // Copies the procedure's database, schema and name into the fields and switches
                // the model to Procedure without notifications.
                if (procedure != value)
                {
                    procedure = value;
                    if (procedure != null)
                    {
                        databaseID = procedure.Database.ID;
                        databaseName = procedure.Database.Name;
                        schema = procedure.Schema;
                        name = procedure.Name;
                        model = DataEntityShapeModel.Procedure;
                    }
                }
            }
        }

        private Table FindTable()
        {
            // A parent diagram, a root database, a non-empty ID and a non-empty name are required.
            // Schema may be empty and is passed on as it is.
            if (ParentDiagram != null && ParentDiagram.RootDatabase != null && ParentDiagram.RootDatabase != null && !string.IsNullOrEmpty(DatabaseID) && !string.IsNullOrEmpty(Name))
            {
                // The database is located by its ID; if no database matches, the method falls
                // through to null.
                Database database = ParentDiagram.RootDatabase.Databases.Find(DatabaseID);
                if (database != null)
                {
                    // Within that database, the table is matched by schema and name.
                    return database.Tables.Find(Schema, Name);
                }
            }
            return null;
        }

        private Function FindFunction()
        {
            if (ParentDiagram != null && ParentDiagram.RootDatabase != null && ParentDiagram.RootDatabase != null && !string.IsNullOrEmpty(DatabaseID) && !string.IsNullOrEmpty(Name))
            {
                Database database = ParentDiagram.RootDatabase.Databases.Find(DatabaseID);
                if (database != null)
                {
                    // The same resolution as FindTable, searching the database's function
                    // collection.
                    return database.Functions.Find(Schema, Name);
                }
            }
            return null;
        }

        private Procedure FindProcedure()
        {
            if (ParentDiagram != null && ParentDiagram.RootDatabase != null && ParentDiagram.RootDatabase != null && !string.IsNullOrEmpty(DatabaseID) && !string.IsNullOrEmpty(Name))
            {
                Database database = ParentDiagram.RootDatabase.Databases.Find(DatabaseID);
                if (database != null)
                {
                    // The same resolution as FindTable, searching the database's procedure
                    // collection.
                    return database.Procedures.Find(Schema, Name);
                }
            }
            return null;
        }
    }
}
