using Telremex.Data.VSPEditor90.Controls.TypeEditors;

namespace Telremex.Data.VSPEditor90.Services
{
  /// <summary>
  /// テーブルオブジェクトなどのエディタ用フォームを生成するクラスです。
  /// </summary>
  public sealed class EditorService : Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors.IEditorService
  {
    /// <summary>
    /// Static, so one pane is shared by every EditorService instance, and internal, so any code in
    /// this assembly can read or replace it. Nothing in this class reads or assigns it.
    /// </summary>
    internal static Telremex.Data.VSPEditor.TelremexDataVsEditorPane editorPane;

    /// <summary>
    /// 指定された <see cref="Entity"/> オブジェクトのエディタフォームを返します。
    /// </summary>
    /// <param name="entity">エディタで編集する <see cref="Entity"/> オブジェクト。</param>
    /// <returns>編集フォーム。</returns>
    public Telremex.Data.VSPEditor.SqlobjectXml.Controls.EntityEditorForm GetEntityEditorForm(
      Telremex.Data.VSPEditor.SqlobjectXml.Entity entity)
    {
      // Overloads are picked by the argument's compile-time type. A TableObject held in an
      // Entity-typed variable lands here, not in the TableObject overload. Each call builds a new
      // form and nothing is cached, so the caller owns the returned form.
      return new DefaultEntityEditorForm(entity);
    }

    /// <summary>
    /// 指定された <see cref="TableObject"/> オブジェクトのエディタフォームを返します。
    /// </summary>
    /// <param name="tableObject">エディタで編集する <see cref="TableObject"/> オブジェクト。</param>
    /// <returns>編集フォーム。</returns>
    public Telremex.Data.VSPEditor.SqlobjectXml.Controls.EntityEditorForm GetEntityEditorForm(
      Telremex.Data.VSPEditor.SqlobjectXml.TableObject tableObject)
    {
      // The argument is passed straight to the constructor with no null check here, so any null
      // handling happens in DefaultEntityEditorForm.
      return new DefaultEntityEditorForm(tableObject);
    }

    /// <summary>
    /// 指定された <see cref="FunctionObject"/> オブジェクトのエディタフォームを返します。
    /// </summary>
    /// <param name="functionObject">エディタで編集する <see cref="FunctionObject"/> オブジェクト。</param>
    /// <returns>編集フォーム。</returns>
    public Telremex.Data.VSPEditor.SqlobjectXml.Controls.EntityEditorForm GetEntityEditorForm(
      Telremex.Data.VSPEditor.SqlobjectXml.FunctionObject functionObject)
    {
      return new DefaultEntityEditorForm(functionObject);
    }

    /// <summary>
    /// 指定された <see cref="ProcedureObject"/> オブジェクトのエディタフォームを返します。
    /// </summary>
    /// <param name="procedureObject">エディタで編集する <see cref="ProcedureObject"/> オブジェクト。</param>
    /// <returns>編集フォーム。</returns>
    public Telremex.Data.VSPEditor.SqlobjectXml.Controls.EntityEditorForm GetEntityEditorForm(
      Telremex.Data.VSPEditor.SqlobjectXml.ProcedureObject procedureObject)
    {
      return new DefaultEntityEditorForm(procedureObject);
    }

    /// <summary>
    /// 指定された <see cref="RelationObject"/> オブジェクトのエディタフォームを返します。
    /// </summary>
    /// <param name="relationObject">エディタで編集する <see cref="RelationObject"/> オブジェクト。</param>
    /// <returns>編集フォーム。</returns>
    public Telremex.Data.VSPEditor.SqlobjectXml.Controls.EntityEditorForm GetEntityEditorForm(
      Telremex.Data.VSPEditor.SqlobjectXml.RelationObject relationObject)
    {
      // RelationObject also has a GetTableObjectRefEditorForm overload. This one returns an
      // EntityEditorForm built by DefaultEntityEditorForm, and that one returns a
      // TableObjectRefEditorForm built by EntityEditorForm2. Callers choose the form by which
      // method they call.
      return new DefaultEntityEditorForm(relationObject);
    }

    /// <summary>
    /// 指定された <see cref="TableObjectReference"/> オブジェクトのエディタフォームを返します。
    /// </summary>
    /// <param name="tr">エディタで編集する <see cref="TableObjectReference"/> オブジェクト。</param>
    /// <returns>編集フォーム。</returns>
    public Telremex.Data.VSPEditor.SqlobjectXml.Controls.TableObjectRefEditorForm GetTableObjectRefEditorForm(
      Telremex.Data.VSPEditor.SqlobjectXml.TableObjectReference tr)
    {
      // All reference-style overloads share EntityEditorForm2. Adding a new reference type needs a
      // matching EntityEditorForm2 constructor, or the overload resolves to a less specific one.
      return new EntityEditorForm2(tr);
    }

    /// <summary>
    /// 指定された <see cref="RelationObject"/> オブジェクトのエディタフォームを返します。
    /// </summary>
    /// <param name="r">エディタで編集する <see cref="RelationObject"/> オブジェクト。</param>
    /// <returns>編集フォーム。</returns>
    public Telremex.Data.VSPEditor.SqlobjectXml.Controls.TableObjectRefEditorForm GetTableObjectRefEditorForm(
      Telremex.Data.VSPEditor.SqlobjectXml.RelationObject r)
    {
      return new EntityEditorForm2(r);
    }

    /// <summary>
    /// 指定された <see cref="UserRelationObject"/> オブジェクトのエディタフォームを返します。
    /// </summary>
    /// <param name="r">エディタで編集する <see cref="UserRelationObject"/> オブジェクト。</param>
    /// <returns>編集フォーム。</returns>
    public Telremex.Data.VSPEditor.SqlobjectXml.Controls.TableObjectRefEditorForm GetTableObjectRefEditorForm(
      Telremex.Data.VSPEditor.SqlobjectXml.UserRelationObject r)
    {
      return new EntityEditorForm2(r);
    }

    /// <summary>
    /// 指定された <see cref="TableFunctionReference"/> オブジェクトのエディタフォームを返します。
    /// </summary>
    /// <param name="tfr">エディタで編集する <see cref="TableFunctionReference"/> オブジェクト。</param>
    /// <returns>編集フォーム。</returns>
    public Telremex.Data.VSPEditor.SqlobjectXml.Controls.TableObjectRefEditorForm GetTableObjectRefEditorForm(
      Telremex.Data.VSPEditor.SqlobjectXml.TableFunctionReference tfr)
    {
      return new EntityEditorForm2(tfr);
    }

    /// <summary>
    /// 指定された <see cref="TableProcedureReference"/> オブジェクトのエディタフォームを返します。
    /// </summary>
    /// <param name="tpr">エディタで編集する <see cref="TableProcedureReference"/> オブジェクト。</param>
    /// <returns>編集フォーム。</returns>
    public Telremex.Data.VSPEditor.SqlobjectXml.Controls.TableObjectRefEditorForm GetTableObjectRefEditorForm(
      Telremex.Data.VSPEditor.SqlobjectXml.TableProcedureReference tpr)
    {
      return new EntityEditorForm2(tpr);
    }

    /// <summary>
    /// 指定された <see cref="ReturnFunctionObject"/> オブジェクトのエディタフォームを返します。
    /// </summary>
    /// <param name="fo">データベースに登録されている <see cref="FunctionObject"/> オブジェクト。</param>
    /// <param name="r">エディタで編集する <see cref="ReturnFunctionObject"/> オブジェクト。</param>
    /// <returns>編集フォーム。</returns>
    public Telremex.Data.VSPEditor.SqlobjectXml.Controls.ReturnFuncObjectEditorForm GetReturnFuncObjectEditorForm(
      Telremex.Data.VSPEditor.SqlobjectXml.FunctionObject fo,
      Telremex.Data.VSPEditor.SqlobjectXml.ReturnFunctionObject r)
    {
      // Both arguments go to the form unchanged. fo is the function as registered in the database
      // and r is the return value being edited, so passing them in the wrong order would give the
      // form the wrong roles.
      return new DefaultReturnFuncObjectEditorForm(fo, r);
    }
  }
}
