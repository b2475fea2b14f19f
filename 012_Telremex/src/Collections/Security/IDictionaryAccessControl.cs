using System;
using System.Collections.Generic;
using Telremex.Collections.Generic;

namespace Telremex.Collections.Security
{
    /// <summary>
    /// 表示以指定权限 <see cref="CollectionAccess"/> 对集合中的项进行操作。
    /// </summary>
    /// <typeparam name="TKey">
    /// 字典中的键的类型。
    /// </typeparam>
    /// <typeparam name="TValue">
    /// 字典中的值的类型。
    /// </typeparam>
    public interface IDictionaryAccessControl<TKey, TValue> : ICollection<KeyValuePair<TKey, TValue>>
    {
        /// <summary>
        /// 用于访问 <see cref="U:CatalogTechnologyProject.Workflow.Collections.Generic.DictionaryAccessControl`2"/> 的权限掩码。
        /// </summary>
        /// <value>
        /// 用于访问 <see cref="U:CatalogTechnologyProject.Workflow.Collections.Generic.DictionaryAccessControl`2"/> 的权限掩码。
        /// </value>
        /// <returns>
        /// 用于访问 <see cref="U:CatalogTechnologyProject.Workflow.Collections.Generic.DictionaryAccessControl`2"/> 的权限掩码。
        /// </returns>
        CollectionAccess CollectionAccess { get; }

        /// <summary>
        /// 获取或设置与指定的键关联的值
        /// </summary>
        /// <value>
        /// 与指定的键关联的值。如果未找到指定的键，请参见 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 的 get 操作引发 Telremex.ThreadSafetyUppercase.Errors.ItemAccessException 异常；如果在 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中未找到指定的键，则返回 null。set 属性始终是可接受的，并且现有的元素将被替换。
        /// </value>
        /// <returns>
        /// 与指定的键关联的值。如果未找到指定的键，请参见 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 的 get 操作引发 Telremex.ThreadSafetyUppercase.Errors.ItemAccessException 异常；如果在 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中未找到指定的键，则返回 null。set 属性始终是可接受的，并且现有的元素将被替换。
        /// </returns>
        /// <param name="key">
        /// 要获得或设置的值的键。
        /// </param>
        /// <exception cref="T:System.Collections.Generic.KeyNotFoundException">
        /// 正检索 get 操作，并且在 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中未找到 key 属性。
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException">
        /// key 属性为 null。
        /// </exception>
        TValue this[TKey key] { get; set; }

        /// <summary>
        /// 获取包含 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中的键的 System.Collections.Generic.ICollection`1。
        /// </summary>
        /// <value>
        /// 一个对象，它是包含 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中的键的集合。
        /// </value>
        /// <returns>
        /// 一个对象，它是包含 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中的键的集合。
        /// </returns>
        ICollection<TKey> Keys { get; }

        /// <summary>
        /// 获取包含 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中的值的 System.Collections.Generic.ICollection`1。
        /// </summary>
        /// <value>
        ///一个对象，它是包含 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中的值的集合。
        /// </value>
        /// <returns>
        /// 一个对象，它是包含 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中的值的集合。
        /// </returns>
        ICollection<TValue> Values { get; }

        /// <summary>
        ///  Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中添加带有所提供的键和值的元素。
        /// </summary>
        /// <param name="key">
        /// 要添加的元素的键。
        /// </param>
        /// <param name="value">
        /// 要添加的元素的值。对于引用类型，该值可以为 null。
        /// </param>
        /// <exception cref="T:System.ArgumentException">
        ///  Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中已存在具有相同键的元素。
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException">
        /// key 属性为 null。
        /// </exception>
        /// <exception cref="T:Telremex.ThreadSafetyUppercase.Errors.CollectionAccessException">
        /// key 属性不在允许操作者通过当前的上下文存储键和值对象携带的权限。
        /// </exception>
        void Add(TKey key, TValue value);

        /// <summary>
        /// 确定 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 是否包含指定的键
        /// </summary>
        /// <param name="key">
        /// 要在 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中定位的键。
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// key 属性为 null。
        /// </exception>
        /// <exception cref="T:Telremex.ThreadSafetyUppercase.Errors.CollectionAccessException">
        /// key 属性不在允许操作者通过当前的上下文存储键和值对象携带的权限。
        /// </exception>
        /// <returns>
        /// 如果 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 包含具有指定的键的元素，则为 true；否则为 false。
        /// </returns>
        bool ContainsKey(TKey key);

        /// <summary>
        /// 从 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中移除所指定的键的值。
        /// </summary>
        /// <returns>
        /// 如果该元素是成功找到并移除；否则，为 false。如果在原始 Telremex.ThreadSafetyUppercase.Collections.Generic.DictionaryAccessControl`2 中没有找到 key，这个方法还返回 false。
        /// </returns>
        /// <param name="key">
        /// 要移除的元素的键。
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// key 属性为 null。
        /// </exception>
        /// <exception cref="T:Telremex.ThreadSafetyUppercase.Errors.CollectionAccessException">
        /// key 属性不在允许操作者通过当前的上下文存储键和值对象携带的权限。
        /// </exception>
        bool Remove(TKey key);

        /// <summary>
        /// 获取与指定的键相关联的值。
        /// </summary>
        /// <returns>
        ///  如果包含具有指定的键的元素的，则为 true；否则为 false。此参数未经初始化而被传递。
        /// </returns>
        /// <param name="key">
        /// 要获得的值的键。
        /// </param>
        /// <param name="value">
        /// 当此方法返回时，具有指定键的值（如果找到了该键）；否则，则为 TValue 类型的默认值。此参数未经初始化而被传递。
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// key 属性为 null。
        /// </exception>
        /// <exception cref="T:Telremex.ThreadSafetyUppercase.Errors.CollectionAccessException">
        /// key 属性不在允许操作者通过当前的上下文存储键和值对象携带的权限。
        /// </exception>
        bool TryGetValue(TKey key, out TValue value);
    }
}
