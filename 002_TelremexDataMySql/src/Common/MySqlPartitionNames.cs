/*
 * Collects MySQL partition names and turns them into one "PARTITION (...)" clause for the
 * enclosing SQL container. Each name is wrapped in a VarString value component whose container is
 * this object. That component is held in an inner keyed collection, keyed by the name's text. A
 * build runs every child's SqlBuilder, and each child hands its text back through RegisterSql.
 * Those texts are joined with commas inside the clause, which is then registered with the parent
 * container. A Changed flag, set by any list change, decides whether a build does any work, and
 * attaching a site checks that the provider version is at least MySQL 5.6.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Text;

using Telremex.Collections;
using Telremex.Collections.Generic;
using Telremex.Data;
using Telremex.Data.Common;

using MySql.Data.MySqlClient;

namespace Telremex.Data.MySql.Common
{
    /// <summary>
    /// 表分区名称集合对象。
    /// </summary>
    public sealed class MySqlPartitionNames : SqlComponentContainerBase
    {
        /// <summary>
        /// 获取分区名称集合的数量。
        /// </summary>
        /// <value>分区名称集合的数量。</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Count
        {
            get
            {
                return valueComponents.Count;
            }
        }

        /// <summary>
        /// True only when at least one name is held; when false, the build emits no clause and the
        /// parent receives an empty text.
        /// </summary>
        internal bool HasValue
        {
            get
            {
                return valueComponents != null &&
                    valueComponents.Count > 0;
            }
        }

        /// <summary>
        /// The collection and its change handler must exist before the container is set and names
        /// are added, because adding goes through AddComponent and this list. A null array just
        /// leaves the list empty, whereas AddRange throws on null.
        /// </summary>
        internal MySqlPartitionNames(ISqlContainer container,
            params string[] partitionNames
        )
        {
            valueComponents = new MySqlPartitionNameComponentCollection();
            valueComponents.CollectionChanged +=
                new NotifyCollectionChangedEventHandler(ValueComponents_CollectionChanged);
            this.SetSqlContainer(container);
            if (partitionNames != null)
            {
                AddRange(partitionNames);
            }
        }

        /// <summary>
        /// 添加一个分区名称组件。
        /// </summary>
        /// <param name="partitionName">分区名称。</param>
        public void Add(string partitionName)
        {
            // An empty string is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(partitionName))
            {
                throw new ArgumentNullException("partitionName");
            }
            // The instance is not kept here; handing it this container is what links it to the
            // list.
            new MySqlValueComponent(MySqlDbType.VarString, partitionName, this);
        }

        /// <summary>
        /// 添加一个或多个分区名称容器组件。
        /// </summary>
        /// <param name="partitionNames">一个或多个分区名称。</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void AddRange(params string[] partitionNames)
        {
            if (partitionNames == null)
            {
                throw new ArgumentNullException("partitionNames");
            }
            // Unlike Add, each item is passed on without a null or empty check.
            foreach (string partitionName in partitionNames)
            {
                new MySqlValueComponent(MySqlDbType.VarString, partitionName, this);
            }
        }

        /// <summary>
        /// 清除所有分区名称容器组件。
        /// </summary>
        public void Clear()
        {
            // Removed components keep whatever site they had, unlike RemoveComponent, which clears
            // it.
            valueComponents.Clear();
        }

        /// <summary>
        /// 移除指定的分区名称容器组件。
        /// </summary>
        /// <param name="partitionName">一个分区名称。</param>
        /// <returns>如果移除成功，那么返回 <c>true</c>；反之，返回
        /// <c>false</c>。</returns>
        public bool Remove(string partitionName)
        {
            if (string.IsNullOrEmpty(partitionName))
            {
                throw new ArgumentNullException("partitionName");
            }
            // Looks the item up by its name key, then removes it through RemoveComponent so the
            // child's site is cleared and Changed is set; an unknown name returns false without
            // throwing.
            return valueComponents.Contains(partitionName) &&
                RemoveComponent(valueComponents[partitionName].SqlComponent);
        }

        /// <summary>
        /// 获取当前组件数据访问工厂对象。
        /// </summary>
        /// <returns>当前组件数据访问工厂对象。</returns>
        protected override DataFactory GetDataFactory()
        {
            return MySqlDataFactory.Instance;
        }

        /// <summary>
        /// 获取当前组件容器。
        /// </summary>
        /// <returns>当前组件容器。</returns>
        protected override SqlComponentCollection GetSqlComponentCollection()
        {
            // Returns a new array of the child value components in list order, so later list
            // changes do not alter the array.
            return new SqlComponentCollection(valueComponents.ToArray());
        }

        /// <summary>
        /// 设置当前组件场景。
        /// </summary>
        /// <param name="site">当前组件场景。</param>
        protected override void SetSqlSite(ISqlSite site)
        {
            // Setting the same site again does nothing; a non-null site is version-checked before
            // the base call, so if the check throws the base call is skipped.
            if (GetSqlSite() != site)
            {
                if (site != null)
                {
                    CheckVersion5_6(site);
                }
                base.SetSqlSite(site);
            }
        }

        /// <summary>
        /// 在容器中添加一个组件。
        /// </summary>
        /// <param name="component">一个组件。</param>
        protected override void AddComponent(ISqlComponent component)
        {
            // Only value components are accepted; each is wrapped in a container item before it
            // joins the keyed list, whose key is the component's value text.
            if (component is MySqlValueComponent)
            {
                MySqlPartitionNameComponent item =
                    new MySqlPartitionNameComponent();
                item.SqlComponent = (MySqlValueComponent)component;
                valueComponents.Add(item);
                if (component != null)
                {
                    component.Site = CreateSqlSite(component);
                }
                Changed = true;
            }
            else
            {
                ExceptionHelper.ThrowInvalidComponent("component", component);
            }
        }

        /// <summary>
        /// 判断是否包含指定的语句组件对象。
        /// </summary>
        /// <param name="component">一个语句组件。</param>
        /// <returns>如果已包含，那么返回 <c>true</c>；反之，返回
        /// <c>false</c>。</returns>
        protected override bool ContainsComponent(ISqlComponent component)
        {
            // Matches by component equality, not by the name key.
            return valueComponents.Contains(component);
        }

        /// <summary>
        /// 移除指定的语句组件对象。
        /// </summary>
        /// <param name="component">一个语句组件。</param>
        /// <returns>如果成功移除，那么返回 <c>true</c>；反之，返回
        /// <c>false</c>。</returns>
        protected override bool RemoveComponent(ISqlComponent component)
        {
            // On success the child is detached by clearing its site, and Changed forces the next
            // build to regenerate the clause.
            if (valueComponents.Remove(component))
            {
                component.Site = null;
                Changed = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 将一条 SQL 语句的组件与新的 SQL 语句进行内部关联。
        /// </summary>
        /// <param name="component">一个子组件。</param>
        /// <param name="sql">此组件对应的 SQL 语句。</param>
        /// <returns>关联成功，返回 <c>true</c>；反之，返回 <c>false</c>。</returns>
        protected override bool RegisterSql(ISqlComponent component, string sql)
        {
            // Called with a child's SQL text, which is stored on that child's item so GetSqlText
            // can join it later; a component not in the list is ignored with false.
            MySqlPartitionNameComponent item =
                valueComponents.Find(component);
            if (item == null)
            {
                return false;
            }
            item.CommandData.SqlText = sql;
            return true;
        }

        /// <summary>
        /// 将组件与绑定到它的参数进行内部关联。
        /// </summary>
        /// <param name="component">一个子组件。</param>
        /// <param name="parameters">绑定到组件上的参数。</param>
        /// <returns>关联成功，返回 <c>true</c>；反之，返回 <c>false</c>。</returns>
        protected override bool RegisterParameter(ISqlComponent component,
            IDataParameter[] parameters
        )
        {
            MySqlPartitionNameComponent item =
                valueComponents.Find(component);
            if (item == null)
            {
                return false;
            }
            // Replaces rather than appends, so a rebuilt child does not keep parameters from an
            // earlier build.
            item.CommandData.Parameters.Clear();
            item.CommandData.Parameters.AddRange(parameters);
            return true;
        }

        /// <summary>
        /// 调用容器中每个组件的 SQL 语句生产器，得到容器的 SQL 语句和参数，
        /// 然后向具体 SQL 语句生产器传递新的 SQL 语句。
        /// </summary>
        /// <returns>如果语句组件中没有未识别的 SQL 语句和参数，那么返回 <c>true</c>；
        /// 反之，返回 <c>false</c>。</returns>
        protected override bool ComponentSqlBuilder()
        {
            // Starts true so an unchanged or empty list counts as success.
            bool isSuccess = true;
            if (Changed)
            {
                // Both buffers are reset so a rebuild never keeps text from an earlier build.
                sqlStringBuilder.Clear();
                parameters.Clear();
                if (HasValue)
                {
                    // Children build in list order and the loop stops at the first failure,
                    // leaving later children unbuilt.
                    foreach (MySqlPartitionNameComponent item in valueComponents)
                    {
                        isSuccess = item.SqlComponent.SqlBuilder();
                        if (!isSuccess)
                        {
                            break;
                        }
                    }
                    // On failure no clause is produced, yet the empty text is still registered;
                    // Changed stays set below.
                    if (isSuccess)
                    {
                        // With two names whose children registered texts A and B, GetSqlText
                        // returns "A,B" and these four pieces wrap it in the PARTITION clause; an
                        // empty list skips this block entirely.
                        sqlStringBuilder.Add("PARTITION");
                        sqlStringBuilder.Add("(");
                        sqlStringBuilder.Add(valueComponents.GetSqlText());
                        sqlStringBuilder.Add(")");
                    }
                }
                ISqlContainer container = GetSqlContainer();
                if (container != null)
                {
                    // An empty list still registers an empty text, so removing every name drops
                    // the clause from the parent.
                    container.RegisterSql(this, sqlStringBuilder.ToString());
                    container.RegisterParameter(this, parameters.ToArray());
                }
                // Cleared only after a successful build, so the next build is skipped until a
                // name is added, removed or the list changes.
                Changed = !isSuccess;
            }
            return isSuccess;
        }

        private void ValueComponents_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e
        )
        {
            // Any change the inner list reports through this event marks the clause as stale.
            Changed = true;
        }

        /// <summary>
        /// A missing mapper or version skips the check, and a version that cannot be cast to
        /// MySqlVersion is ignored; only a readable version below 5.6 is rejected.
        /// </summary>
        private void CheckVersion5_6(ISqlSite site)
        {
            if (site != null && site.Mapper != null &&
                site.Mapper.ProviderVersion != null)
            {
                bool isSuccess = false;
                MySqlVersion version = MySqlVersion.MySql5_6;
                try
                {
                    version = (MySqlVersion)site.Mapper.ProviderVersion;
                    isSuccess = true;
                }
                catch { }
                if (isSuccess && version < MySqlVersion.MySql5_6)
                {
                    ExceptionHelper.ThrowVersionNotSupported(this,
                        MySqlVersion.MySql5_6);
                }
            }
        }

        /// <summary>
        /// Assigned in the constructor, so after construction the other members use it without a
        /// null check.
        /// </summary>
        private MySqlPartitionNameComponentCollection valueComponents = null;
        /// <summary>
        /// Build buffers reused across builds; ComponentSqlBuilder clears both before writing.
        /// </summary>
        private SqlTextBuilder sqlStringBuilder = new SqlTextBuilder();
        private List<IDataParameter> parameters = new List<IDataParameter>();

        /// <summary>
        /// 分区名称容器项。
        /// </summary>
        private class MySqlPartitionNameComponent : ContainerItem
        {
            /// <summary>
            /// Typed view over the base SqlComponent; yields null if the stored component is not a
            /// value component.
            /// </summary>
            public MySqlValueComponent ValueComponent
            {
                get
                {
                    return base.SqlComponent as MySqlValueComponent;
                }
                set
                {
                    base.SqlComponent = value;
                }
            }

            public MySqlPartitionNameComponent()
            {
            }
        }

        /// <summary>
        /// 以分区名称为键的容器项集合。
        /// </summary>
        private class MySqlPartitionNameComponentCollection :
            NotifyKeyedCollection<string, MySqlPartitionNameComponent>
        {
            protected override string GetKeyForItem(
                MySqlPartitionNameComponent item
            )
            {
                // The key is the value component's value as text, so Contains and the indexer used
                // in Remove(string) find items by the name that was added.
                return item.ValueComponent.Value.ToString();
            }

            internal ISqlComponent[] ToArray()
            {
                ISqlComponent[] components = new ISqlComponent[Count];
                for (int index = 0; index < Count; index++)
                {
                    components[index] = GetItem(index).SqlComponent;
                }
                return components;
            }

            /// <summary>
            /// Joins each item's registered text with commas between entries only; an empty list
            /// gives an empty string.
            /// </summary>
            internal string GetSqlText()
            {
                StringBuilder builder = new StringBuilder();
                foreach (MySqlPartitionNameComponent item in this)
                {
                    if (builder.Length > 0)
                    {
                        builder.AppendFormat(",{0}", item.CommandData.SqlText);
                    }
                    else
                    {
                        builder.Append(item.CommandData.SqlText);
                    }
                }
                return builder.ToString();
            }

            /// <summary>
            /// Scans items by equality of their component, since components are not keys.
            /// </summary>
            internal bool Contains(ISqlComponent component)
            {
                foreach (MySqlPartitionNameComponent item in this)
                {
                    if (item.SqlComponent.Equals(component))
                    {
                        return true;
                    }
                }
                return false;
            }

            internal MySqlPartitionNameComponent Find(ISqlComponent component)
            {
                foreach (MySqlPartitionNameComponent item in this)
                {
                    if (item.SqlComponent.Equals(component))
                    {
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// Resolves the component to its item first, because the base removal works on items
            /// rather than components.
            /// </summary>
            internal bool Remove(ISqlComponent component)
            {
                MySqlPartitionNameComponent item = Find(component);
                if (item == null)
                {
                    return false;
                }
                return base.Remove(item);
            }

            public MySqlPartitionNameComponentCollection()
            {
            }
        }
    }
}
