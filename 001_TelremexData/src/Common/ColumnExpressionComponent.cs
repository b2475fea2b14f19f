namespace Telremex.Data.Common
{
  /// <summary>
  /// 表示单个列的表达式部件。
  /// </summary>
  public abstract class ColumnExpressionComponent : ExpressionComponent
  {
    internal object _tableSource;
    internal object _column;

    /// <summary>
    /// 使用指定的列名称和部件容器初始化 <see cref="ColumnExpressionComponent"/> 类的新实例。
    /// </summary>
    /// <param name="column">
    /// 列名称。
    /// </param>
    /// <param name="container">
    /// <see cref="ColumnExpressionComponent"/> 部件的容器。
    /// </param>
    public ColumnExpressionComponent(object column, ISqlContainer container) :
      this(null, column, container)
    {
    }

    /// <summary>
    /// 使用指定的数据源名称、列名称和部件容器初始化 <see cref="ColumnExpressionComponent"/> 类的新实例。
    /// </summary>
    /// <param name="tableSource">
    /// 数据源名称。
    /// </param>
    /// <param name="column">
    /// 列名称。
    /// </param>
    /// <param name="container">
    /// <see cref="ColumnExpressionComponent"/> 部件的容器。
    /// </param>
    public ColumnExpressionComponent(object tableSource, object column, ISqlContainer container) :
      base(container)
    {
      // A null table source means the column stands alone. The one-argument constructor passes
      // null here.
      SetTableSource(tableSource);
      SetColumn(column);
    }

    /// <summary>
    /// 获取用于表达式部件的列名称。
    /// </summary>
    /// <returns>
    /// 列名称。
    /// </returns>
    protected virtual object GetColumn()
    {
      return _column;
    }

    /// <summary>
    /// 获取用于表达式部件的数据源名称。
    /// </summary>
    /// <returns>
    /// 数据源名称。
    /// </returns>
    protected virtual object GetTableSource()
    {
      return _tableSource;
    }

    /// <summary>
    /// 指定表达式部件使用的列名称。
    /// </summary>
    /// <param name="column">
    /// 列名称。
    /// </param>
    protected virtual void SetColumn(object column)
    {
      // != is a reference comparison, so an equal but distinct string still sets Changed.
      if (_column != column)
      {
        _column = column;
        // Changed is raised only when the column actually differs.
        Changed = true;
      }
    }

    /// <summary>
    /// 指定表达式部件使用的数据源名称。
    /// </summary>
    /// <param name="source">
    /// 数据源名称。
    /// </param>
    protected virtual void SetTableSource(object source)
    {
      if (_tableSource != source)
      {
        _tableSource = source;
        // Changed is raised only when the source actually differs, as with the column.
        Changed = true;
      }
    }
  }
}
