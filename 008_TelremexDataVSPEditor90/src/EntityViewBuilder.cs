/*
 * Builds the panel controls that show a table, function, procedure or table object from the SQL
 * object model, each as a stack of titled accordions listing its columns, parameters, relations or
 * result sets. Each overload taking a tree node returns null for a null node or a data item of the
 * wrong type, and otherwise hands the item to the overload taking the model object. The table
 * builder indexes its column list items by name so that relations can later annotate the dependant
 * column's item. Accordions show in the order they are added to the panel.
 */
using System.Collections.Generic;
using Telremex.Collections.Generic;
using Telremex.Data.VSPEditor.Controls;
using Telremex.Data.VSPEditor90.Controls;
using Telremex.Data.VSPEditor.SqlobjectXml;
namespace Telremex.Data.VSPEditor90
{
    using Column = Telremex.Data.VSPEditor.SqlobjectXml.Column;
    using Parameter = Telremex.Data.VSPEditor.SqlobjectXml.Parameter;

    internal static partial class ModelViewBuilder
    {
        internal static partial class EntityViewBuilder
        {
            /// <summary>
            /// Produces at most two accordions: Columns, which is always present and first, and
            /// Relations, which appears only when the table has at least one relation.
            /// </summary>
            internal static TablePanel BuildTablePanel(Table table, IControlPainter painter)
            {
                TablePanel returnEG = new TablePanel(table, painter);

                // Maps each column name to its list item so the relation pass can find the item to
                // annotate; Add throws on a repeated name, so column names must be unique within
                // the table.
                Dictionary<string, EntityAccordion.ListBoxItem> columns = new Dictionary<string, EntityAccordion.ListBoxItem>();
                EntityAccordion.ListBoxItem lbi = null;

                // The Columns accordion is added before it is filled and even when table.Columns
                // is null, in which case it stays empty.
                EntityAccordion ea = new EntityAccordion(null);
                returnEG.Accordions.Add(ea);
                ea.Title = "Columns";
                ea.HeaderBox.DataItem = table.Columns;
                ea.List.AccordionListType = AccordionListType.ColumnOfTable;
                if (table.Columns != null)
                {
                    foreach (Column i in table.Columns)
                    {
                        lbi = ea.List.Add(i);
                        columns.Add(i.Name, lbi);
                    }
                }

                if (table.Relations != null && table.Relations.Count > 0)
                {
                    ea = new EntityAccordion(null);
                    ea.Title = "Relations";
                    ea.HeaderBox.DataItem = table.Relations;
                    ea.List.AccordionListType = AccordionListType.RelationColumnOfTable;
                    foreach (Relation i in table.Relations)
                    {
                        ea.List.Add(i);
                        // A relation with no target or no column pairs is still listed but
                        // annotates no column.
                        if (i.To != null && i.ColumnPairs != null && i.ColumnPairs.Count > 0)
                        {
                            foreach (ColumnPair j in i.ColumnPairs)
                            {
                                // Pairs whose dependant column is not one of this table's columns
                                // are skipped. For example, a pair from CustomerId to Id on a
                                // relation targeting Customer tags the CustomerId item with
                                // Customer's qualified name and the principal column Id.
                                if (columns.ContainsKey(j.DependantColumn))
                                {
                                    lbi = columns[j.DependantColumn];
                                    lbi.AddRelation(i.To.QualifiedName, j.PrincipalColumn);
                                }
                            }
                        }
                    }
                    returnEG.Accordions.Add(ea);
                }

                return returnEG;
            }

            internal static TablePanel BuildTablePanel(
                SmallAccordionTreeView.TreeNodeExt node, IControlPainter painter)
            {
                if (node == null || !(node.DataItem is Table))
                {
                    return null;
                }

                // The type test above guarantees that this cast yields a non-null Table.
                Table t = node.DataItem as Table;

                return BuildTablePanel(t, painter);
            }

            /// <summary>
            /// Adds a Parameters accordion only when there are parameters, then at most one return
            /// accordion chosen by the runtime type of function.Return. A null return or any other
            /// return type adds none.
            /// </summary>
            internal static FunctionPanel BuildFunctionPanel(Function function, IControlPainter painter)
            {
                FunctionPanel returnEG = new FunctionPanel(function, painter);

                EntityAccordion ea = null;
                if (function.Parameters != null && function.Parameters.Count > 0)
                {
                    ea = new EntityAccordion(null);
                    ea.Title = "Parameters";
                    ea.HeaderBox.DataItem = function.Parameters;
                    ea.List.AccordionListType = AccordionListType.Parameter;
                    foreach (Parameter i in function.Parameters)
                    {
                        ea.List.Add(i);
                    }
                    returnEG.Accordions.Add(ea);
                }

                if (function.Return is ReturnScalarFunction)
                {
                    ReturnScalarFunction ret = function.Return as ReturnScalarFunction;

                    ea = new EntityAccordion(null);
                    ea.Title = "Scalar-Return";
                    ea.HeaderBox.DataItem = ret;
                    ea.List.AccordionListType = AccordionListType.ColumnOfTable;
                    // A scalar return is shown as a single list item, namely the return object
                    // itself, under the column list type.
                    ea.List.Add(function.Return);
                    returnEG.Accordions.Add(ea);
                }
                else if (function.Return is ReturnTableFunction)
                {
                    ReturnTableFunction ret = function.Return as ReturnTableFunction;

                    ea = new EntityAccordion(null);
                    ea.Title = "Table-Return";
                    ea.HeaderBox.DataItem = ret;
                    ea.List.AccordionListType = AccordionListType.ColumnOfTable;
                    // A table return lists each of its declared columns as a separate item.
                    foreach (Column i in ret.Columns)
                    {
                        ea.List.Add(i);
                    }
                    returnEG.Accordions.Add(ea);
                }

                return returnEG;
            }

            internal static FunctionPanel BuildFunctionPanel(
                SmallAccordionTreeView.TreeNodeExt node, IControlPainter painter)
            {
                if (node == null || !(node.DataItem is Function))
                {
                    return null;
                }

                Function t = node.DataItem as Function;
                return BuildFunctionPanel(t, painter);
            }

            /// <summary>
            /// Accordion order is Parameters, then one accordion per result table in result order,
            /// then Return; each section appears only when its data is present and non-empty.
            /// </summary>
            internal static ProcedurePanel BuildProcedurePanel(Procedure procedure, IControlPainter painter)
            {
                ProcedurePanel returnEG = new ProcedurePanel(procedure, painter);
                EntityAccordion ea = null;

                if (procedure.Parameters != null && procedure.Parameters.Count > 0)
                {
                    ea = new EntityAccordion(null);
                    ea.Title = "Parameters";
                    ea.HeaderBox.DataItem = procedure.Parameters;
                    ea.List.AccordionListType = AccordionListType.Parameter;
                    foreach (Parameter i in procedure.Parameters)
                    {
                        ea.List.Add(i);
                    }
                    returnEG.Accordions.Add(ea);
                }

                if (procedure.Results != null && procedure.Results.Tables != null && procedure.Results.Tables.Count > 0)
                {
                    // Counts the result tables so each accordion gets a distinct zero-based title.
                    int tableIndex = 0;
                    foreach (TableProcedure tp in procedure.Results.Tables)
                    {
                        ea = new EntityAccordion(null);
                        // The first result table is titled "TableResult-0"; the third is
                        // "TableResult-2".
                        ea.Title = string.Format("{0}-{1}", "TableResult", tableIndex);
                        ea.HeaderBox.DataItem = tp;
                        ea.List.AccordionListType = AccordionListType.ColumnOfTable;
                        foreach (Column i in tp.Columns)
                        {
                            ea.List.Add(i);
                        }
                        returnEG.Accordions.Add(ea);

                        // Incremented after the accordion is added, so the index matches the
                        // table's position in Results.Tables.
                        tableIndex++;
                    }
                }

                if (procedure.Return != null)
                {
                    ea = new EntityAccordion(null);
                    ea.Title = "Return";
                    ea.HeaderBox.DataItem = procedure.Return;
                    ea.List.AccordionListType = AccordionListType.ColumnOfTable;
                    // Any non-null return object is added as a single item, whatever its type.
                    ea.List.Add(procedure.Return);
                    returnEG.Accordions.Add(ea);
                }

                return returnEG;
            }

            internal static ProcedurePanel BuildProcedurePanel(
                SmallAccordionTreeView.TreeNodeExt node, IControlPainter painter)
            {
                if (node == null || !(node.DataItem is Procedure))
                {
                    return null;
                }

                Procedure t = node.DataItem as Procedure;

                return BuildProcedurePanel(t, painter);
            }

            /// <summary>
            /// Unlike the other builders, this one returns null for a null model object and adds no
            /// accordions, leaving all content to the TableObjectPanel constructor.
            /// </summary>
            internal static TableObjectPanel BuildTableObjectPanel(
                TableObject tableObject, IControlPainter painter)
            {
                if (tableObject == null)
                {
                    return null;
                }

                TableObjectPanel returnEG = new TableObjectPanel(tableObject, painter);

                return returnEG;
            }

            internal static TableObjectPanel BuildTableObjectPanel(
                SmallAccordionTreeView.TreeNodeExt node, IControlPainter painter)
            {
                // Returns null when the node is missing or its data item is not a TableObject, so
                // callers must check the result before using it.
                if (node == null || !(node.DataItem is TableObject))
                {
                    return null;
                }

                TableObject t = node.DataItem as TableObject;

                return BuildTableObjectPanel(t, painter);
            }
        }
    }
}
