/*
 * Keeps an ordered list of child SQL components, each paired with a CommandData slot for its text
 * and parameters, and joins them into one piece of SQL. Children are added through the
 * Add*Component methods, which give each one a site and mark the container Changed. RegisterSql
 * and RegisterParameter fill the slot of a listed child when that child builds.
 * ComponentSqlBuilder first asks every child to build, then joins their texts in list order with
 * Settings.Separator, gathers their parameters and optionally wraps the result in brackets. It
 * then passes the text and parameters up to its own container, so containers can nest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Telremex.Collections.Generic;

namespace Telremex.Data.Common
{
    /// <summary>
    /// Sql语句容器子。
    /// </summary>
    public class SqlContainer : SqlComponentContainerBase
    {
        #region Constructors

        /// <summary>
        /// 新建一个SQL语句的组件容器对象，可设置容器属性。
        /// </summary>
        public SqlContainer()
        {
            // All four stores start empty; the build output in sqlTexts and parameters is rebuilt
            // from scratch on each build made while Changed.
            components = new KeyedLinkedList<ISqlComponent, CommandData>();
            settings = new ComponentSettings();
            sqlTexts = new SqlTextBuilder();
            parameters = new ParameterCollection(); ;
        }

        #endregion

        #region Variables

        /// <summary>
        /// Keyed by the component itself; the list order is the order in which child texts appear
        /// in the output.
        /// </summary>
        internal KeyedLinkedList<ISqlComponent, CommandData> components;
        /// <summary>
        /// sqlTexts and parameters hold the output of the latest build and are cleared at its
        /// start.
        /// </summary>
        internal SqlTextBuilder sqlTexts;
        internal ParameterCollection parameters;
        private ComponentSettings settings;

        #endregion

        #region Properties

        /// <summary>
        /// 容器设置。
        /// </summary>
        public ComponentSettings Settings
        {
            get { return GetSettings(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 覆盖更改，获取默认数据工厂对象。
        /// </summary>
        /// <returns>返回DataFactory实例子对象。</returns>
        protected override DataFactory GetDataFactory()
        {
            return DataFactory.Instance;
        }

        /// <summary>
        /// 获取组件集合。
        /// </summary>
        /// <returns>返回存储组件的集合。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Copies the keys into a new array in list order, so the returned collection is built
            // from a snapshot of the current children.
            List<ISqlComponent> components = new List<ISqlComponent>();
            foreach (ISqlComponent item in this.components.Keys)
            {
                components.Add(item);
            }
            return new SqlComponentCollection(components.ToArray());
        }

        /// <summary>
        /// 获取容器设置。
        /// </summary>
        /// <returns>返回容器设置对象。</returns>
        protected virtual ComponentSettings GetSettings()
        {
            return settings;
        }

        /// <summary>
        /// 添加一个SQL组件对象。
        /// </summary>
        /// <param name="component">表示要添加的SQL组件对象的位置。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Plain adds go to the end of the list, so children appear in the output in the order
            // they were added.
            AddLastComponent(component);
        }

        /// <summary>
        /// 是否包含指定的SQL组件对象。
        /// </summary>
        /// <param name="component">指定的SQL组件对象。</param>
        /// <returns>返回true表示包含指定的组件，反之false。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            return components.ContainsKey(component);
        }

        /// <summary>
        /// 移除指定的组件对象。
        /// </summary>
        /// <param name="component">指定的SQL组件。</param>
        /// <returns>返回ture表示移除成功，反之false。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            // Only a component that was actually in the list loses its site and marks the
            // container Changed; removing an unknown component returns false and changes nothing.
            bool status = components.Remove(component);
            if (status == true)
            {
                if (component.Site != null)
                {
                    component.Site = null;
                }
                base.Changed = true;
            }
            return status;
        }

        /// <summary>
        /// 注册SQL语句。
        /// </summary>
        /// <param name="component">指定的SQL组件对象。</param>
        /// <param name="sql">检索到的SQL语句。</param>
        /// <returns>返回true表示提供组件并注册成功，反之false。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // Text reported for a component not in this list is dropped and false is returned;
            // otherwise the new text replaces any earlier text in that child's slot.
            bool status = components.ContainsKey(component);
            if (status == true)
            {
                components[component].SqlText = sql;
            }
            return status;
        }

        /// <summary>
        /// 设置参数对象集合。
        /// </summary>
        /// <param name="component">指定的SQL组件对象。</param>
        /// <param name="parameters">参数对象为一维数组。</param>
        /// <returns>返回true表示设置成功，反之false。</returns>
        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters)
        {
            bool status = components.ContainsKey(component);
            if (status == true)
            {
                // Replaces rather than appends, so a child that rebuilds does not accumulate
                // parameters from earlier builds.
                components[component].Parameters.Clear();
                components[component].Parameters.AddRange(parameters);
            }
            return status;
        }

        /// <summary>
        /// SQL语句构造器。
        /// </summary>
        /// <returns>返回true表示构造成功，反之false。</returns>
        protected override bool ComponentSqlBuilder()
        {
            // Starts false so that, with no children, the loop never sets it: an empty changed
            // container returns false and stays Changed.
            bool status = false;
            if (base.Changed)
            {
                sqlTexts.Clear();
                parameters.Clear();
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in components)
                {
                    // Children build first, in list order, so each has registered its current text
                    // and parameters before any joining; the first failure stops the loop and
                    // skips the joining below.
                    status = node.Key.SqlBuilder();
                    if (status == false)
                    {
                        break;
                    }
                }
                if (status == true)
                {
                    ISqlContainer container = GetSqlContainer();
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in components)
                    {
                        // Null or empty text is skipped entirely, including its separator.
                        if (String.IsNullOrEmpty(node.Value.SqlText) == false)
                        {
                            if (sqlTexts.Count > 0)
                            {
                                // The separator goes only between non-empty texts, so a child with
                                // empty text leaves no doubled separator. With the default "," and
                                // texts "a", "", "b" the result is "a , b" (SqlTextBuilder joins its
                                // parts with spaces).
                                sqlTexts.Add(Settings.Separator);
                            }
                            sqlTexts.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null)
                        {
                            // Parameters are merged in list order whatever the child's text, and a
                            // child with null Parameters adds none.
                            parameters.AddRange(node.Value.Parameters);
                        }
                    }
                    if (Settings.CurveBracket == true)
                    {
                        // The brackets are added after joining, so they wrap the whole list and
                        // not each part: "a , b" becomes "( a , b )".
                        sqlTexts.Insert(0, "(");
                        sqlTexts.Add(")");
                    }
                    if (container != null)
                    {
                        // The container hands its own joined text and merged parameters to its
                        // parent container, so a nested container reaches its parent as a single
                        // part; with no parent the result stays in sqlTexts and parameters.
                        container.RegisterSql(this, sqlTexts.ToString());
                        container.RegisterParameter(this, parameters.ToArray());
                    }
                }
                // Changed is reset only when the build succeeded, so a failed build is tried again
                // on the next call.
                if (status == true)
                {
                    base.Changed = false;
                }
            }
            else
            {
                status = true;
            }
            return status;
        }

        /// <summary>
        /// Looks up the list node holding component and its CommandData slot.
        /// </summary>
        internal KeyedLinkedListNode<ISqlComponent, CommandData> FindComponentNode(ISqlComponent component)
        {
            return components.FindKey(component);
        }

        internal KeyedLinkedListNode<ISqlComponent, CommandData> AddFirstComponent(ISqlComponent component)
        {
            // Each new child gets a fresh, empty CommandData slot and a site created by this
            // container; if the list returns no node, neither the site nor Changed is set.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = components.AddFirst(component, new CommandData());
            if ((node != null))
            {
                component.Site = CreateSqlSite(component);
                base.Changed = true;
            }
            return node;
        }

        internal KeyedLinkedListNode<ISqlComponent, CommandData> AddAfterComponent(ISqlComponent existing, ISqlComponent component)
        {
            // The existing component must already be in the list; otherwise
            // ExceptionHelper.ThrowComponentNotFound is called with it before any insertion.
            KeyedLinkedListNode<ISqlComponent, CommandData> lastNode = components.FindKey(existing);
            if (lastNode == null)
            {
                ExceptionHelper.ThrowComponentNotFound(existing);
            }
            // The new child is placed directly after the found node, so its text follows the
            // existing component's text in the output.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = components.AddAfter(lastNode, component, new CommandData());
            if ((node != null))
            {
                component.Site = CreateSqlSite(component);
                base.Changed = true;
            }
            return node;
        }

        internal KeyedLinkedListNode<ISqlComponent, CommandData> AddBeforeComponent(ISqlComponent existing, ISqlComponent component)
        {
            // Same lookup rule as AddAfterComponent: an unknown existing component goes to
            // ThrowComponentNotFound.
            KeyedLinkedListNode<ISqlComponent, CommandData> firstNode = components.FindKey(existing);
            if (firstNode == null)
            {
                ExceptionHelper.ThrowComponentNotFound(existing);
            }
            // Placed directly before the found node, so its text comes ahead of the existing
            // component's text.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = components.AddBefore(firstNode, component, new CommandData());
            if ((node != null))
            {
                component.Site = CreateSqlSite(component);
                base.Changed = true;
            }
            return node;
        }

        internal KeyedLinkedListNode<ISqlComponent, CommandData> AddLastComponent(ISqlComponent component)
        {
            // Used by AddComponent; the child's slot and site are set up as in AddFirstComponent.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = components.AddLast(component, new CommandData());
            if ((node != null))
            {
                component.Site = CreateSqlSite(component);
                base.Changed = true;
            }
            return node;
        }

        internal bool MoveFirstComponent(ISqlComponent component)
        {
            // Reordering is delegated to the list's MoveFirst, MoveAfter, MoveBefore and MoveLast,
            // returning their result unchanged; these methods do not touch sites or Changed
            // themselves.
            return components.MoveFirst(component);
        }

        internal bool MoveAfterComponent(ISqlComponent existing, ISqlComponent component)
        {
            return components.MoveAfter(existing, component);
        }

        internal bool MoveBeforeComponent(ISqlComponent existing, ISqlComponent component)
        {
            return components.MoveBefore(existing, component);
        }

        internal bool MoveLastComponent(ISqlComponent component)
        {
            return components.MoveLast(component);
        }
        #endregion

        #region ComponentSettings Nested Class

        /// <summary>
        /// 容器设置对象类。
        /// </summary>
        public class ComponentSettings
        {
            /// <summary>
            /// 新建一个容器设置对象。
            /// </summary>
            public ComponentSettings()
            {
                // Defaults to a comma; CurveBracket is left at false, so by default no brackets
                // are added.
                Separator = ",";
            }

            /// <summary>
            /// 获取或设置分隔符。
            /// </summary>
            public string Separator
            {
                get;
                set;
            }

            /// <summary>
            /// 获取或设置是否使用圆括号。
            /// </summary>
            public bool CurveBracket
            {
                get;
                set;
            }
        }
        #endregion
    }
}
