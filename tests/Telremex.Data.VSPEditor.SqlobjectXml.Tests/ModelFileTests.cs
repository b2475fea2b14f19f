/*
 * Builds a small sales model in code, writes it out the way the add-in saves it, reads it back and
 * checks what the model does with it. NewModel creates the model, Save serializes it, and Load
 * turns the text back into a TelremexData. The tests check the round trip, whether a second save
 * gives the same text, and dirty tracking. They also cover property-grid descriptors and
 * converters, the column collection editor, the per-owner `_properties` registry of property
 * names, namespace lookup of table references, and a load that fails on duplicate type names. Each
 * test builds its own model, so no state carries between tests.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Telremex.Data.VSPEditor.SqlobjectXml;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;
using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;
using Xunit;

namespace Telremex.Data.VSPEditor.SqlobjectXml.Tests
{
    public class ModelFileTests
    {
        // The add-in's save call (EditorHelper.SqlObjectHelper.Serialize): root TelremexData in
        // this namespace, default prefix, no declaration, indented.
        private const string Ns = "http://www.vendor.example/2013/1/TelremexData";

        /// <summary>
        /// Save and Load both build their serializer here, so the root element name and namespace
        /// always match on both sides; XmlSerializer rejects a document whose root does not match
        /// the one it was built for.
        /// </summary>
        private static XmlSerializer NewSerializer()
        {
            return new XmlSerializer(typeof(TelremexData), new XmlRootAttribute("TelremexData") { Namespace = Ns });
        }

        private static string Save(TelremexData data)
        {
            // Mapping the empty prefix to Ns makes the root carry a plain xmlns attribute instead
            // of a generated prefix, which the round-trip test checks at the start of the saved
            // text.
            XmlSerializerNamespaces names = new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty, Ns) });
            // Because the declaration is omitted, the saved text begins directly with the root
            // element.
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = Encoding.UTF8, Indent = true };
            StringBuilder text = new StringBuilder();
            // The XmlWriter is disposed at the end of the inner using, which flushes it into the
            // builder before the text is read.
            using (StringWriter sw = new StringWriter(text))
            using (XmlWriter w = XmlWriter.Create(sw, settings))
            {
                NewSerializer().Serialize(w, data, names);
            }
            return text.ToString();
        }

        // Loading is the reverse of the save call.
        private static TelremexData Load(string text)
        {
            using (StringReader sr = new StringReader(text))
            {
                // XmlSerializer.Deserialize wraps any exception thrown while reading in an
                // InvalidOperationException; the duplicate-name test relies on this wrapping.
                return (TelremexData)NewSerializer().Deserialize(sr);
            }
        }

        /// <summary>
        /// A database with two tables (Orders refers to Customers), a procedure and a function, and
        /// their mapped objects in one namespace.
        /// </summary>
        private static TelremexData NewModel()
        {
            // The Initialize calls run before anything is added to the collections, and the same
            // holds for the database's Initialize and Build calls at 341-343.
            TelremexData data = new TelremexData();
            data.InitializeDatabases();
            data.InitializeSqlDataObjects();
            data.InitializeDiagrams();

            Database db = new Database("db1", "Server=127.0.0.1;");
            db.Name = "Sales";
            db.Provider = "System.Data.SqlClient";
            db.InitializeTables();
            db.BuildProcedureCollection();
            db.BuildFunctionCollection();
            data.Databases.Add(db);

            Table customers = new Table(db, "dbo", "Customers");
            customers.Columns.Add(new Column("Id", DbType.Int32));
            customers.Columns.Add(new Column("Name", DbType.String, 50));
            Table orders = new Table(db, "dbo", "Orders");
            orders.Columns.Add(new Column("Id", DbType.Int32));
            orders.Columns.Add(new Column("CustomerId", DbType.Int32));
            // The foreign key belongs to Orders and names Customers through a TableReference; the
            // relation's status and owner settings are read back after load.
            Relation fk = new Relation(orders, "dbo", "FK_Orders_Customers") { OwnerType = "db1", TableStatus = TableStatus.ForeignTable };
            fk.To = new TableReference(fk, "dbo", "Customers");
            // After the round trip, "Id" comes back as the pair's PrincipalColumn, so the first
            // argument is the principal side and "CustomerId" is the foreign side.
            fk.ColumnPairs.Add(new ColumnPair(fk, "Id", "CustomerId"));
            orders.Relations.Add(fk);
            db.Tables.Add(customers);
            db.Tables.Add(orders);

            Procedure proc = new Procedure(db, "dbo", "GetOrders");
            proc.Parameters.Add(new Parameter("CustomerId", DbType.Int32));
            db.Procedures.Add(proc);

            Function func = new Function(db, "dbo", "OrderTotal");
            func.Parameters.Add(new Parameter("OrderId", DbType.Int32));
            func.Return = new ReturnScalarFunction(func) { DbType = DbType.Decimal };
            db.Functions.Add(func);

            // The four mapped objects each wrap one database object and get a TypeName; after
            // load, the group's name "Shop" is their Namespace.
            DataObjectGroup group = new DataObjectGroup("Shop");
            data.SqlDataObjects.Add(group);
            TableObject customer = new TableObject(customers);
            customer.TypeName = "Customer";
            group.Tables.Add(customer);
            TableObject order = new TableObject(orders);
            order.TypeName = "Order";
            group.Tables.Add(order);
            ProcedureObject getOrders = new ProcedureObject(proc);
            getOrders.TypeName = "OrderQuery";
            group.Procedures.Add(getOrders);
            FunctionObject total = new FunctionObject(func);
            total.TypeName = "OrderTotal";
            group.Functions.Add(total);
            return data;
        }

        [Fact]
        public void ModelSavedAsTheAddInSavesItReadsBackWholeAndTracksModified()
        {
            // Saved from a freshly built model; this same text is later compared with a second
            // save of the loaded model.
            string text = Save(NewModel());
            Assert.StartsWith("<TelremexData xmlns=\"" + Ns + "\"", text);

            TelremexData loaded = Load(text);

            Database db = Assert.Single(loaded.Databases);
            Assert.Equal("db1", db.ID);
            Assert.Equal("Sales", db.Name);
            Assert.Equal(2, db.Tables.Count);
            Table orders = db.Tables.Find("dbo", "Orders");
            Assert.Equal(new[] { "Id", "CustomerId" }, new[] { orders.Columns[0].Name, orders.Columns[1].Name });
            Relation fk = Assert.Single(orders.Relations);
            Assert.Equal("FK_Orders_Customers", fk.Name);
            Assert.Equal(TableStatus.ForeignTable, fk.TableStatus);
            Assert.Equal("Customers", fk.To.Name);
            Assert.Equal("Id", Assert.Single(fk.ColumnPairs).PrincipalColumn);
            Procedure proc = Assert.Single(db.Procedures);
            Assert.Equal("CustomerId", Assert.Single(proc.Parameters).Name);
            Function func = Assert.Single(db.Functions);
            Assert.Equal(DbType.Decimal, Assert.IsType<ReturnScalarFunction>(func.Return).DbType);

            DataObjectGroup group = loaded.SqlDataObjects.Find("Shop");
            TableObject customer = group.Tables.Find("Customer");
            Assert.Equal("Shop", customer.Namespace);
            Assert.Equal("Customers", customer.MapTo.Name);
            // The columns' MapTo values come back in table column order, giving "Id" then "Name".
            Assert.Equal(new[] { "Id", "Name" }, new[] { customer.Columns[0].MapTo, customer.Columns[1].MapTo });
            // The mapped objects find their database twins again through the loaded document.
            Assert.Same(db.Tables.Find("dbo", "Customers"), customer.SourceTable);
            // The Order type's only relation takes the foreign key's name as its property name.
            Assert.Equal("FK_Orders_Customers", Assert.Single(group.Tables.Find("Order").Relations).PropertyName);
            ProcedureObject query = group.Procedures.Find("OrderQuery");
            Assert.Equal("CustomerId", Assert.Single(query.Parameters).MapTo);
            FunctionObject total = group.Functions.Find("OrderTotal");
            Assert.IsType<ReturnScalarFunctionObject>(total.Return);
            // Assert.Same shows that the function link is resolved to the loaded document's own
            // Function instance.
            Assert.Same(func, total.SourceFunction);

            // Saving the loaded model gives the same text.
            Assert.Equal(text, Save(loaded));

            // ClearDirty resets Modified, so each later true comes from the single edit before it:
            // first a mapped type's TypeName, then a database column's Size.
            loaded.ClearDirty();
            Assert.False(loaded.Modified);
            customer.TypeName = "Client";
            Assert.True(loaded.Modified);
            loaded.ClearDirty();
            db.Tables.Find("dbo", "Orders").Columns[0].Size = 4;
            Assert.True(loaded.Modified);
        }

        [Fact]
        public void PropertyGridEditsThroughDescriptorAndConverterAndReadOnlyRefuses()
        {
            TelremexData data = NewModel();
            FunctionObject total = data.SqlDataObjects.Find("Shop").Functions.Find("OrderTotal");
            // Cleared here so that the Modified check further down reflects only the edit made
            // through the property descriptor.
            data.ClearDirty();

            // The parameter list shows each parameter as a read-only entry whose converter
            // expands the parameter's own properties.
            PropertyDescriptor entry = TypeDescriptor.GetProperties(total.Parameters)[0];
            ParameterObject parameter = total.Parameters[0];
            // The list's first descriptor returns the very parameter object, not a copy.
            Assert.Same(parameter, entry.GetValue(total.Parameters));
            Assert.IsType<ParameterObjectConverter>(entry.Converter);
            PropertyDescriptor name = entry.Converter.GetProperties(parameter)["PropertyName"];
            // Editing through the converter's child descriptor changes the parameter itself and
            // marks the model modified; the converter's string form then shows the new
            // PropertyName.
            name.SetValue(parameter, "Id");
            Assert.Equal("Id", parameter.PropertyName);
            Assert.Equal("Id", entry.Converter.ConvertToString(parameter));
            Assert.True(data.Modified);

            Assert.True(entry.IsReadOnly);
            // The entry is read-only, so this SetValue is expected to leave the list's item in
            // place without throwing.
            entry.SetValue(total.Parameters, new ParameterObject());
            Assert.Same(parameter, total.Parameters[0]);

            // A mapped type's own read-only property is marked so for the grid.
            PropertyDescriptorCollection typeProps = TypeDescriptor.GetConverter(total).GetProperties(total);
            // Namespace is reported read-only to the grid, while TypeName stays editable.
            Assert.True(typeProps["Namespace"].IsReadOnly);
            Assert.False(typeProps["TypeName"].IsReadOnly);
        }

        /// <summary>
        /// This subclass makes the editor's protected SetItems and GetItems callable, so the test
        /// can drive them without opening the editor's form.
        /// </summary>
        private sealed class ColumnEditorProbe : ColumnObjectCollectionEditor
        {
            public ColumnEditorProbe() : base(typeof(ColumnObjectList)) { }
            public object Apply(object list, object[] items) { return SetItems(list, items); }
            public object[] Read(object list) { return GetItems(list); }
        }

        [Fact]
        public void CollectionEditorAddsAndRemovesItems()
        {
            TelremexData data = NewModel();
            TableObject customer = data.SqlDataObjects.Find("Shop").Tables.Find("Customer");
            ColumnObjectList columns = customer.Columns;
            ColumnEditorProbe editor = new ColumnEditorProbe();
            object[] items = editor.Read(columns);
            Assert.Equal(2, items.Length);

            ColumnObject email = new ColumnObject { PropertyName = "Email", Name = "Email", DbType = DbType.String };
            // Passing the two old items plus a new one adds the new column and sets its owner to
            // the table object.
            editor.Apply(columns, new object[] { items[0], items[1], email });
            Assert.Equal(3, columns.Count);
            Assert.Same(customer, email.OwnerTableObject);

            // Leaving items[1] out of the array removes it from the list and clears its owner, so
            // the dropped column no longer points at the table.
            editor.Apply(columns, new object[] { items[0], email });
            Assert.Equal(2, columns.Count);
            Assert.DoesNotContain(items[1], columns);
            Assert.Null(((ColumnObject)items[1]).OwnerTableObject);
        }

        [Fact]
        public void ClearedListsGiveTheirPropertyNamesBack()
        {
            // Going through Save and Load means the `_properties` registries are the ones built
            // while reading the file, not those built in code.
            TelremexData data = Load(Save(NewModel()));
            DataObjectGroup group = data.SqlDataObjects.Find("Shop");
            ProcedureObject query = group.Procedures.Find("OrderQuery");
            FunctionObject total = group.Functions.Find("OrderTotal");
            TableProcedure result = new TableProcedure();
            result.Columns.Add(new Column("Id", DbType.Int32));
            result.Columns.Add(new Column("Amount", DbType.Decimal));

            // A procedure's single result and a table function's columns, rebuilt from a table.
            SingleResultColumns single = new SingleResultColumns { Columns = new SingleResultColumnObjectList() };
            query.Result = single;
            single.InitializeColumns(result.Columns);
            // The second build replaces the columns; the assertion checks that the registry holds
            // the second build's "Amount", so names from the first build were released.
            single.InitializeColumns(result.Columns);
            Assert.Same(single.Columns[1], query._properties["Amount"]);
            TableFunctionColumns returned = new TableFunctionColumns { Columns = new TableFunctionColumnObjectList() };
            total.Return = returned;
            returned.LoadColumns(result.Columns);
            // Same check for a table function's columns: after the second load, "Amount" in the
            // registry is the new column.
            returned.LoadColumns(result.Columns);
            Assert.Same(returned.Columns[1], total._properties["Amount"]);

            // A function's parameters, read from the file, then rebuilt.
            total.LoadParameters(total.SourceFunction.Parameters);
            // Reloading the parameters that came from the file leaves "OrderId" registered to the
            // rebuilt parameter.
            Assert.Same(total.Parameters[0], total._properties["OrderId"]);

            // A procedure's several results.
            MultiResults multi = new MultiResults { Tables = new MultiResultsTableList() };
            query.Result = multi;
            multi.Tables.Add(new TableProcedureReference { PropertyName = "Orders" });
            // After Clear, the name "Orders" can be taken again, and the registry then maps it to
            // the newly added reference.
            multi.Tables.Clear();
            multi.Tables.Add(new TableProcedureReference { PropertyName = "Orders" });
            Assert.Same(multi.Tables[0], query._properties["Orders"]);
        }

        [Fact]
        public void TableFunctionReferenceRefusesTheTypeNameAndAttachesUnnamed()
        {
            FunctionObject total = NewModel().SqlDataObjects.Find("Shop").Functions.Find("OrderTotal");
            TableFunctionReference returned = new TableFunctionReference { PropertyName = "Rows" };
            total.Return = returned;
            // Giving the reference the function's own TypeName as its name throws
            // ApplicationException, and the old name and its registry entry stay as they were.
            Assert.Throws<ApplicationException>(() => returned.PropertyName = "OrderTotal");
            Assert.Equal("Rows", returned.PropertyName);
            Assert.Same(returned, total._properties["Rows"]);

            // The return dialog's "Reference" choice hands over a reference that has no name yet.
            total.Return = new TableFunctionReference();
            // Replacing the return with an unnamed reference removes the old one's "Rows" entry,
            // and the unnamed one registers nothing.
            Assert.False(total._properties.ContainsKey("Rows"));
        }

        [Fact]
        public void PropertyAlreadyListedUnderItsNameAttachesToItsNewOwner()
        {
            DataObjectGroup group = NewModel().SqlDataObjects.Find("Shop");
            FunctionObject total = group.Functions.Find("OrderTotal");
            ProcedureObject query = group.Procedures.Find("OrderQuery");
            TableObject customer = group.Tables.Find("Customer");

            // The owner's check lets an entry that is the object itself pass.
            TableFunctionReference returned = new TableFunctionReference { PropertyName = "Rows" };
            // The object is put into the registry under its own name before it is attached;
            // attaching it then succeeds and sets its Function.
            total._properties.Add("Rows", returned);
            total.Return = returned;
            Assert.Same(total, returned.Function);
            Assert.Same(returned, total._properties["Rows"]);

            ReturnScalarFunctionObject scalar = new ReturnScalarFunctionObject();
            // Replacing the return with this scalar object also drops the previous return's "Rows"
            // entry.
            total._properties.Add("Return", scalar);
            total.Return = scalar;
            Assert.Same(total, scalar.Function);
            Assert.False(total._properties.ContainsKey("Rows"));

            TableProcedureReference result = new TableProcedureReference { PropertyName = "Orders" };
            // The same pre-registered case for a procedure result.
            query._properties.Add("Orders", result);
            query.Result = result;
            Assert.Same(query, result.Procedure);

            ColumnObject email = new ColumnObject { PropertyName = "Email" };
            // And for a column added to a table object.
            customer._properties.Add("Email", email);
            customer.Columns.Add(email);
            Assert.Same(customer, email.OwnerTableObject);
            Assert.Same(email, customer._properties["Email"]);
        }

        [Fact]
        public void TableReferenceLooksItsTypeUpInANewNamespace()
        {
            TelremexData data = NewModel();
            DataObjectGroup shop = data.SqlDataObjects.Find("Shop");
            DataObjectGroup archive = new DataObjectGroup("Archive");
            data.SqlDataObjects.Add(archive);
            // A second mapped type over the same database table, with the same TypeName "Customer"
            // but in a different group.
            TableObject archived = new TableObject(data.Databases[0].Tables.Find("dbo", "Customers")) { TypeName = "Customer" };
            archive.Tables.Add(archived);
            data.SqlDataObjects.Add(new DataObjectGroup("Empty"));

            // The reference resolves Table by namespace and type name; switching Namespace makes
            // it look the type up again in the new group.
            TableObjectReference reference = new TableObjectReference(shop.Tables.Find("Order").Relations[0], "Shop", "Customer");
            Assert.Same(shop.Tables.Find("Customer"), reference.Table);
            reference.Namespace = "Archive";
            Assert.Same(archived, reference.Table);
            // "Empty" has no type named "Customer", so TypeName is cleared to an empty string and
            // Table becomes null.
            reference.Namespace = "Empty";
            Assert.Equal(string.Empty, reference.TypeName);
            Assert.Null(reference.Table);
        }

        [Fact]
        public void FileWithTwoTypesOfOneNameFailsThroughTheModelsCheck()
        {
            // Renaming Order to Customer in the saved text gives group Shop two types with one
            // name; the model's ApplicationException reaches the caller as the InnerException of
            // the serializer's InvalidOperationException.
            string text = Save(NewModel()).Replace("TypeName=\"Order\"", "TypeName=\"Customer\"");
            InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => Load(text));
            Assert.IsType<ApplicationException>(e.InnerException);
        }
    }
}
