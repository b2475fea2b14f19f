using System.ComponentModel;
using System.Data;

namespace Telremex.Data.Common
{
  /// <summary>
  /// 二元表达式部件的抽象基类。
  /// </summary>
  public abstract class BinaryExpressionComponent : ExpressionComponent
  {
    internal ISqlComponent _operatorComponent;
    internal ISqlComponent _firstValueComponent;
    internal ISqlComponent _secondValueComponent;
    internal object _firstValue;
    internal object _operator;
    internal object _secondValue;
    internal DbType _dbType = DbType.Object;

    /// <summary>
    /// 二元表达式的第一个值。
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] public object FirstValue
    {
      get
      {
        return GetFirstValue();
      }
      set
      {
        SetFirstValue(value);
      }
    }

    /// <summary>
    /// 二元表达式的运算符。
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] public object Operator
    {
      get
      {
        return GetOperator();
      }
      set
      {
        SetOperator(value);
      }
    }

    /// <summary>
    /// 二元表达式的第二个值。
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] public object SecondValue
    {
      get
      {
        return GetSecondValue();
      }
      set
      {
        SetSecondValue(value);
      }
    }

    /// <summary>
    /// 二元表达式的第一个值和第二个值的数据库类型。
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] public DbType DbType
    {
      get
      {
        return GetDbType();
      }
      set
      {
        SetDbType(value);
      }
    }

    /// <summary>
    /// 使用指定的部件容器、第一个值、算术运算符和第二个值，
    /// 初始化 <see cref="BinaryExpressionComponent"/> 类的新实例。
    /// </summary>
    /// <param name="firstValue">
    /// 二元表达式的第一个值。
    /// </param>
    /// <param name="op">
    /// 二元表达式的算术运算符。
    /// </param>
    /// <param name="secondValue">
    /// 二元表达式的第二个值。
    /// </param>
    /// <param name="container">
    /// <see cref="BinaryExpressionComponent"/> 的容器。
    /// </param>
    public BinaryExpressionComponent(object firstValue, ArithmeticOperator op,
      object secondValue, ISqlContainer container) : 
      this(firstValue, (object)op, secondValue, container)
    {
    }

    /// <summary>
    /// 使用指定的数据库类型、部件容器、第一个值、算术运算符和第二个值，
    /// 初始化 <see cref="BinaryExpressionComponent"/> 类的新实例。
    /// </summary>
    /// <param name="dbType">
    /// <see cref="DbType"/> 值之一。
    /// </param>
    /// <param name="firstValue">
    /// 二元表达式的第一个值。
    /// </param>
    /// <param name="op">
    /// 二元表达式的算术运算符。
    /// </param>
    /// <param name="secondValue">
    /// 二元表达式的第二个值。
    /// </param>
    /// <param name="container">
    /// <see cref="BinaryExpressionComponent"/> 的容器。
    /// </param>
    public BinaryExpressionComponent(DbType dbType, object firstValue,
      ArithmeticOperator op, object secondValue, ISqlContainer container) : 
      this(dbType, firstValue, (object)op, secondValue, container)
    {
    }

    /// <summary>
    /// 使用指定的部件容器、第一个值、比较运算符和第二个值，
    /// 初始化 <see cref="BinaryExpressionComponent"/> 类的新实例。
    /// </summary>
    /// <param name="firstValue">
    /// 二元表达式的第一个值。
    /// </param>
    /// <param name="op">
    /// 二元表达式的比较运算符。
    /// </param>
    /// <param name="secondValue">
    /// 二元表达式的第二个值。
    /// </param>
    /// <param name="container">
    /// <see cref="BinaryExpressionComponent"/> 的容器。
    /// </param>
    public BinaryExpressionComponent(object firstValue, ComparisonOperator op,
      object secondValue, ISqlContainer container) : 
      this(firstValue, (object)op, secondValue, container)
    {
    }

    /// <summary>
    /// 使用指定的数据库类型、部件容器、第一个值、比较运算符和第二个值，
    /// 初始化 <see cref="BinaryExpressionComponent"/> 类的新实例。
    /// </summary>
    /// <param name="dbType">
    /// <see cref="DbType"/> 值之一。
    /// </param>
    /// <param name="firstValue">
    /// 二元表达式的第一个值。
    /// </param>
    /// <param name="op">
    /// 二元表达式的比较运算符。
    /// </param>
    /// <param name="secondValue">
    /// 二元表达式的第二个值。
    /// </param>
    /// <param name="container">
    /// <see cref="BinaryExpressionComponent"/> 的容器。
    /// </param>
    public BinaryExpressionComponent(DbType dbType, object firstValue,
      ComparisonOperator op, object secondValue, ISqlContainer container) : 
      this(dbType, firstValue, (object)op, secondValue, container)
    {
    }

    /// <summary>
    /// 使用指定的部件容器、第一个值、逻辑运算符和第二个值，
    /// 初始化 <see cref="BinaryExpressionComponent"/> 类的新实例。
    /// </summary>
    /// <param name="firstValue">
    /// 二元表达式的第一个值。
    /// </param>
    /// <param name="op">
    /// 二元表达式的逻辑运算符。
    /// </param>
    /// <param name="secondValue">
    /// 二元表达式的第二个值。
    /// </param>
    /// <param name="container">
    /// <see cref="BinaryExpressionComponent"/> 的容器。
    /// </param>
    public BinaryExpressionComponent(object firstValue, LogicalOperator op,
      object secondValue, ISqlContainer container) : 
      this(firstValue, (object)op, secondValue, container)
    {
    }

    /// <summary>
    /// 使用指定的数据库类型、部件容器、第一个值、逻辑运算符和第二个值，
    /// 初始化 <see cref="BinaryExpressionComponent"/> 类的新实例。
    /// </summary>
    /// <param name="dbType">
    /// <see cref="DbType"/> 值之一。
    /// </param>
    /// <param name="firstValue">
    /// 二元表达式的第一个值。
    /// </param>
    /// <param name="op">
    /// 二元表达式的逻辑运算符。
    /// </param>
    /// <param name="secondValue">
    /// 二元表达式的第二个值。
    /// </param>
    /// <param name="container">
    /// <see cref="BinaryExpressionComponent"/> 的容器。
    /// </param>
    public BinaryExpressionComponent(DbType dbType, object firstValue,
      LogicalOperator op, object secondValue, ISqlContainer container) : 
      this(dbType, firstValue, (object)op, secondValue, container)
    {
    }

    /// <summary>
    /// 使用指定的部件容器、第一个值、运算符和第二个值，
    /// 初始化 <see cref="BinaryExpressionComponent"/> 类的新实例。
    /// </summary>
    /// <param name="firstValue">
    /// 二元表达式的第一个值。
    /// </param>
    /// <param name="op">
    /// 二元表达式的运算符。
    /// </param>
    /// <param name="secondValue">
    /// 二元表达式的第二个值。
    /// </param>
    /// <param name="container">
    /// <see cref="BinaryExpressionComponent"/> 的容器。
    /// </param>
    protected BinaryExpressionComponent(object firstValue, object op,
      object secondValue, ISqlContainer container) : base(container)
    {
      // Infer the operand type from the first value's runtime type, or use DbType.Object when it
      // is null. This must run before the values are set, because CreateFirstValueComponent and
      // CreateSecondValueComponent read _dbType.
      SetDbType(firstValue == null ? DbType.Object :
        DbTypeMapper.Instance.GetDefaultDbType(firstValue.GetType()));
      SetFirstValue(firstValue);
      SetOperator(op);
      SetSecondValue(secondValue);
    }

    /// <summary>
    /// 使用指定的数据库类型、部件容器、第一个值、运算符和第二个值，
    /// 初始化 <see cref="BinaryExpressionComponent"/> 类的新实例。
    /// </summary>
    /// <param name="dbType">
    /// <see cref="DbType"/> 值之一。
    /// </param>
    /// <param name="firstValue">
    /// 二元表达式的第一个值。
    /// </param>
    /// <param name="op">
    /// 二元表达式的运算符。
    /// </param>
    /// <param name="secondValue">
    /// 二元表达式的第二个值。
    /// </param>
    /// <param name="container">
    /// <see cref="BinaryExpressionComponent"/> 的容器。
    /// </param>
    protected BinaryExpressionComponent(DbType dbType, object firstValue,
      object op, object secondValue, ISqlContainer container) : base(container)
    {
      // The type is set before the values so that generated value components are created with this
      // type and not the default Object.
      SetDbType(dbType);
      SetFirstValue(firstValue);
      SetOperator(op);
      SetSecondValue(secondValue);
    }

    /// <summary>
    /// 获取二元表达式的第一个值和第二个值的数据库类型。
    /// </summary>
    /// <returns>
    /// <see cref="DbType"/> 值之一。
    /// </returns>
    protected virtual DbType GetDbType()
    {
      return _dbType;
    }

    /// <summary>
    /// 获取二元表达式的第一个值。
    /// </summary>
    /// <returns>
    /// 二元表达式的第一个值。
    /// </returns>
    protected virtual object GetFirstValue()
    {
      return _firstValue;
    }

    /// <summary>
    /// 获取二元表达式的运算符。
    /// </summary>
    /// <returns>
    /// 二元表达式的运算符。
    /// </returns>
    protected virtual object GetOperator()
    {
      return _operator;
    }

    /// <summary>
    /// 获取二元表达式的第二个值。
    /// </summary>
    /// <returns>
    /// 二元表达式的第二个值。
    /// </returns>
    protected virtual object GetSecondValue()
    {
      return _secondValue;
    }

    /// <summary>
    /// 设置二元表达式的第一个值和第二个值的数据库类型。
    /// </summary>
    /// <param name="dbType">
    /// <see cref="DbType"/> 值之一。
    /// </param>
    protected virtual void SetDbType(DbType dbType)
    {
      // Only a real change is pushed down. Value and simple expression children take on the same
      // DbType, which keeps both operands in step. Operator components are left untouched.
      if (_dbType != dbType)
      {
        _dbType = dbType;

        foreach (ISqlComponent component in components.Keys)
        {
          if (component is ValueComponent)
          {
            ((ValueComponent)component).DbType = dbType;
          }
          else if (component is SimpleExpressionComponent)
          {
            ((SimpleExpressionComponent)component).DbType = dbType;
          }
        }
      }
    }

    /// <summary>
    /// 指定二元表达式的第一个值。
    /// </summary>
    /// <param name="value">
    /// 二元表达式的第一个值。
    /// </param>
    protected virtual void SetFirstValue(object value)
    {
      // != compares object references here, so a boxed number equal to the current one still
      // counts as a change and rebuilds the component. The null-component test forces a build even
      // when both the old and new values are null.
      if (_firstValue != value || _firstValueComponent == null)
      {
        if (_firstValueComponent != null)
        {
          RemoveComponent(_firstValueComponent);
        }

        _firstValue = value;

        // A value that is already a component is used as is and placed through AddComponent. Any
        // other value is wrapped in a value component.
        if (value is ISqlComponent)
        {
          _firstValueComponent = value as ISqlComponent;
          AddComponent(_firstValueComponent);
        }
        else
        {
          // The factory receives this expression as the container, and the result is not passed
          // through AddComponent here.
          _firstValueComponent = CreateFirstValueComponent(value);
        }
      }
    }

    /// <summary>
    /// 指定二元表达式的运算符。
    /// </summary>
    /// <param name="value">
    /// 二元表达式的运算符。
    /// </param>
    protected virtual void SetOperator(object value)
    {
      // Reference comparison, as with the values. Null is rejected only when it differs from the
      // current operator.
      if (_operator != value)
      {
        if (value == null)
        {
          throw new System.ArgumentNullException("value");
        }

        if (_operatorComponent != null)
        {
          RemoveComponent(_operatorComponent);
        }

        _operator = value;

        // An operator given as a component is placed directly. An enum value is turned into its
        // matching operator component.
        if (value is ISqlComponent)
        {
          _operatorComponent = value as ISqlComponent;
          AddComponent(_operatorComponent);
        }
        else
        {
          _operatorComponent = CreateOperatorComponent(value);
        }
      }
    }

    /// <summary>
    /// 指定二元表达式的第二个值。
    /// </summary>
    /// <param name="value">
    /// 二元表达式的第二个值。
    /// </param>
    protected virtual void SetSecondValue(object value)
    {
      if (_secondValue != value || _secondValueComponent == null)
      {
        if (_secondValueComponent != null)
        {
          RemoveComponent(_secondValueComponent);
        }

        _secondValue = value;

        if (value is ISqlComponent)
        {
          _secondValueComponent = value as ISqlComponent;
          AddComponent(_secondValueComponent);
        }
        else
        {
          _secondValueComponent = CreateSecondValueComponent(value);
        }
      }
    }

    /// <summary>
    /// Children keep the order first value, operator, second value. The first value is inserted at
    /// the front, the second is appended at the end, and the operator goes right after the first
    /// value.
    /// </summary>
    protected override void AddComponent(ISqlComponent component)
    {
      if (component is ValueComponent || component is SimpleExpressionComponent)
      {
        if (_firstValueComponent == component)
        {
          // A child already sited in this container is not inserted again. This prevents
          // duplicates when a setter re-adds the same component.
          if (_firstValueComponent.Site == null ||
            _firstValueComponent.Site.Container != this)
          {
            PrependProtectedSqlComponent(_firstValueComponent);
          }
        }
        else if (_secondValueComponent == component)
        {
          if (_secondValueComponent.Site == null ||
            _secondValueComponent.Site.Container != this)
          {
            AppendProtectedSqlComponent(_secondValueComponent);
          }
        }
        else
        {
          // An unknown value component fills the first empty slot. When both slots are taken, it
          // replaces the first value.
          if (_firstValueComponent == null)
          {
            _firstValueComponent = component;

            PrependProtectedSqlComponent(_firstValueComponent);
          }
          else if (_secondValueComponent == null)
          {
            _secondValueComponent = component;

            AppendProtectedSqlComponent(_secondValueComponent);
          }
          else
          {
            // The old first value is removed before its slot is reassigned. RemoveComponent also
            // clears _firstValue.
            RemoveComponent(_firstValueComponent);
            _firstValueComponent = component;

            PrependProtectedSqlComponent(_firstValueComponent);
          }
        }
      }
      else if (component is ArithmeticOperatorComponent ||
        component is ComparisonOperatorComponent ||
        component is LogicalOperatorComponent)
      {
        if (_operatorComponent == component)
        {
          if (_operatorComponent.Site == null ||
            _operatorComponent.Site.Container != this)
          {
            // With no first value yet, the operator goes to the front. A first value added later
            // is still inserted ahead of it.
            if (_firstValueComponent == null)
            {
              PrependProtectedSqlComponent(_operatorComponent);
            }
            else
            {
              InsertProtectedSqlComponentAfter(_firstValueComponent, _operatorComponent);
            }
          }
        }
        else
        {
          // 替换旧的运算符部件。
          if (_operatorComponent != null)
          {
            RemoveComponent(_operatorComponent);
          }

          _operatorComponent = component;

          if (_firstValueComponent == null)
          {
            PrependProtectedSqlComponent(_operatorComponent);
          }
          else
          {
            InsertProtectedSqlComponentAfter(_firstValueComponent, _operatorComponent);
          }
        }
      }
      else
      {
        // Any child type other than value, simple expression or the three operator kinds is
        // rejected.
        ExceptionHelper.ThrowInvalidComponentType("component", this,
          new System.Type[]
          {
            typeof(ValueComponent),
            typeof(SimpleExpressionComponent),
            typeof(ArithmeticOperatorComponent),
            typeof(ComparisonOperatorComponent),
            typeof(LogicalOperatorComponent)
          });
      }
    }

    protected override bool RemoveComponent(ISqlComponent component)
    {
      // Fields are cleared only when the base class actually held the component. Both the
      // component and the raw value are reset, so the next setter call rebuilds that slot.
      if (base.RemoveComponent(component))
      {
        if (component == _firstValueComponent)
        {
          _firstValueComponent = null;
          _firstValue = null;
        }
        else if (component == _operatorComponent)
        {
          _operatorComponent = null;
          _operator = null;
        }
        else if (component == _secondValueComponent)
        {
          _secondValueComponent = null;
          _secondValue = null;
        }

        return true;
      }
      return false;
    }

    /// <summary>
    /// 根据指定的运算符值创建运算符部件。
    /// </summary>
    /// <param name="value">
    /// 运算符值。
    /// </param>
    /// <returns>
    /// 一个运算符部件。
    /// </returns>
    protected virtual ISqlComponent CreateOperatorComponent(object value)
    {
      // Each operator enum maps to its own component type. Any other value, such as a string,
      // throws ArgumentException.
      if (value is ArithmeticOperator)
      {
        return new ArithmeticOperatorComponent((ArithmeticOperator)value, this);
      }
      else if (value is ComparisonOperator)
      {
        return new ComparisonOperatorComponent((ComparisonOperator)value, this);
      }
      else if (value is LogicalOperator)
      {
        return new LogicalOperatorComponent((LogicalOperator)value, this);
      }
      else
      {
        throw new System.ArgumentException(SR.GetString(
          SR.SqlFactory_InvalidValue, value), "value");
      }
    }

    /// <summary>
    /// 根据指定的值创建一个值部件。
    /// </summary>
    /// <param name="value">
    /// 值。
    /// </param>
    /// <returns>
    /// 一个值部件。
    /// </returns>
    protected virtual ISqlComponent CreateFirstValueComponent(object value)
    {
      // Uses the current _dbType, so the value component matches the operand type at the time of
      // creation.
      return GetDataFactory().CreateValueComponent(_dbType, value, this);
    }

    /// <summary>
    /// 根据指定的值创建一个值部件。
    /// </summary>
    /// <param name="value">
    /// 值。
    /// </param>
    /// <returns>
    /// 一个值部件。
    /// </returns>
    protected virtual ISqlComponent CreateSecondValueComponent(object value)
    {
      // Same as the first value, so both operands are created with one DbType.
      return GetDataFactory().CreateValueComponent(_dbType, value, this);
    }
  }
}
