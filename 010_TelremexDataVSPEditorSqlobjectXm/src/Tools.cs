using System.Windows.Forms;
namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// 实体的类模型形状类型。
    /// </summary>
    public enum ClassShapeModel
    {
        /// <summary>
        /// Members share names and order with DataEntityShapeModel, so Table, Function and
        /// Procedure have equal numeric values in both.
        /// </summary>
        Table,
        Function,
        Procedure
    }

    /// <summary>
    /// 实体的数据形状模型类型。
    /// </summary>
    public enum DataEntityShapeModel
    {
        Table,
        Function,
        Procedure
    }

    /// <summary>
    /// 实体属性设置窗口的显示模式。
    /// </summary>
    public enum EntityEditorMode
    {
        Table,
        Function,
        Procedure,
        /// <summary>
        /// Added last, so the first three values still match the shape enums.
        /// </summary>
        Relation
    }

    /// <summary>
    /// 数据表引用属性设置窗口的显示模式。
    /// </summary>
    public enum TableObjectRefEditorMode
    {
        /// <summary>
        /// Relation is 0 here but 3 in EntityEditorMode, so casting between them mismatches.
        /// </summary>
        Relation,
        FunctionReturn,
        ProcedureResult
    }

    /// <summary>
    /// 描述模型中实体元素的接口。
    /// </summary>
    public interface IDataClass
    {
        /// <summary>
        /// 实体的类型。
        /// </summary>
        string TypeName { get; set; }
    }

    /// <summary>
    /// 描述模型中实体元素属性的接口。
    /// </summary>
    public interface IDataClassProperty
    {
        /// <summary>
        /// 属性名称。
        /// </summary>
        string PropertyName { get; set; }
    }
}
