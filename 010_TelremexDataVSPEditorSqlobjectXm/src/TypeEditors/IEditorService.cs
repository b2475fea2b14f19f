using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Telremex.Data.VSPEditor.SqlobjectXml.Controls;
namespace Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors
{
/// <summary>
/// 提供一个用于创建实体模型元素属性设置窗口的方法。
/// </summary>
[ComVisible(true), Guid("DC0CE457-3B3B-4455-BBC4-E9673F121F30")]
public interface IEditorService
{
    /// <summary>
    /// 返回实体属性设置窗口类的实例。
    /// </summary>
    /// <param name="entity">将要设置属性的实体。</param>
    EntityEditorForm GetEntityEditorForm(Entity entity);
    /// <summary>
    /// 返回数据表属性设置窗口类的实例。
    /// </summary>
    /// <param name="tableObject">将要设置属性的数据表。</param>
    EntityEditorForm GetEntityEditorForm(TableObject tableObject);
    /// <summary>
    /// 返回函数属性设置窗口类的实例。
    /// </summary>
    /// <param name="functionObject">将要设置属性的函数。</param>
    EntityEditorForm GetEntityEditorForm(FunctionObject functionObject);
    /// <summary>
    /// 返回过程属性设置窗口类的实例。
    /// </summary>
    /// <param name="procedureObject">将要设置属性的过程。</param>
    EntityEditorForm GetEntityEditorForm(ProcedureObject procedureObject);
    /// <summary>
    /// 返回关系模型元素属性设置窗口类的实例。
    /// </summary>
    /// <param name="relationObject">将要设置属性的关系模型元素。</param>
    EntityEditorForm GetEntityEditorForm(RelationObject relationObject);
    /// <summary>
    /// 返回数据表引用属性设置窗口的实例。
    /// </summary>
    /// <param name="tr">将要设置属性的数据表引用。</param>
    TableObjectRefEditorForm GetTableObjectRefEditorForm(TableObjectReference tr);
    /// <summary>
    /// 返回关系属性设置窗口的实例。
    /// </summary>
    /// <param name="r">将要设置属性的关系。</param>
    TableObjectRefEditorForm GetTableObjectRefEditorForm(RelationObject r);
    /// <summary>
    /// 返回用户关系属性设置窗口的实例。
    /// </summary>
    /// <param name="r">将要设置属性的用户关系。</param>
    TableObjectRefEditorForm GetTableObjectRefEditorForm(UserRelationObject r);
    /// <summary>
    /// 返回函数属性设置窗口的实例。
    /// </summary>
    /// <param name="tfr">将要设置属性的函数。</param>
    TableObjectRefEditorForm GetTableObjectRefEditorForm(TableFunctionReference tfr);
    /// <summary>
    /// 返回过程属性设置窗口的实例。
    /// </summary>
    /// <param name="tpr">将要设置属性的过程。</param>
    TableObjectRefEditorForm GetTableObjectRefEditorForm(TableProcedureReference tpr);
    /// <summary>
    /// 返回返回值属性设置窗口的实例。
    /// </summary>
    /// <param name="fo">返回值所属的函数。</param>
    /// <param name="r">将要设置属性的返回值。</param>
    ReturnFuncObjectEditorForm GetReturnFuncObjectEditorForm(FunctionObject fo, ReturnFunctionObject r);
}
}
