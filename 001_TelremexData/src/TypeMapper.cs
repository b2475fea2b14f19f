/*
 * Keeps one registry of TypeMap entries, each linking values stored under different mapper IDs;
 * the list and the Type index are static, so every TypeMapper instance and subclass shares them.
 * The default instance uses the full name of System.Type as its ID and stores .NET types under it.
 * FindDefaultMap looks a type up in the index and can register a new map for it. Subclasses then
 * attach their own values to existing maps with RegisterAt, or search maps by value with
 * FindAllMaps.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telremex.Data
{
    /// <summary>
    /// 类型映射器
    /// </summary>
    public class TypeMapper : IEnumerable<TypeMap>
    {
        /// <summary>
        /// .NET类型映射器ID
        /// </summary>
        private static readonly string DotNetMapperID = typeof(Type).FullName;

        /// <summary>
        /// 类型映射器映射的对象
        /// </summary>
        private static List<TypeMap> _typeMaps = null;

        /// <summary>
        /// 类型映射器的类型索引
        /// </summary>
        private static Dictionary<Type, TypeMap> _typeIndexes = null;

        /// <summary>
        /// 唯一类型映射器（默认类型映射器必须使用类型来建立
        /// 映射关系）
        /// </summary>
        private static TypeMapper _uniqueMapper = null;

        /// <summary>
        /// 获取唯一的默认.NET类型映射器
        /// </summary>
        public static TypeMapper Instance
        {
            get
            {
                // Created on first access with DotNetMapperID, after which the same instance is
                // returned.
                if (_uniqueMapper == null)
                {
                    _uniqueMapper = new TypeMapper(DotNetMapperID);
                }

                return _uniqueMapper;
            }
        }

        /// <summary>
        /// Set only by the constructor; MapperID is virtual, so a subclass may report a different
        /// ID.
        /// </summary>
        private string _mapperID = string.Empty;

        /// <summary>
        /// 类型映射器ID
        /// </summary>
        public virtual string MapperID
        {
            get { return _mapperID; }
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static TypeMapper()
        {
            // Runs before any static or instance member is used, so the shared list and index are
            // never null.
            _typeMaps = new List<TypeMap>();
            _typeIndexes = new Dictionary<Type, TypeMap>();
        }

        /// <summary>
        /// 使用自定义的类型映射器来构造TypeMapper类的实例
        /// </summary>
        /// <param name="mapperID">类型映射器ID</param>
        protected TypeMapper(string mapperID)
        {
            _mapperID = mapperID;
        }

        /// <summary>
        /// 根据数据类型来返回所有类型映射
        /// </summary>
        /// <param name="type">要查找的数据类型</param>
        protected TypeMap[] FindAllMaps(Type type)
        {
            List<TypeMap> results = new List<TypeMap>();
            Type tempType = null;

            if (type != null)
            {
                foreach (TypeMap item in _typeMaps)
                {
                    // Always reads the value under the default mapper's ID, whatever this instance
                    // is, so only stored .NET types are compared.
                    tempType = item[Instance.MapperID] as Type;

                    // Matches on FullName rather than Type identity, so distinct Type objects
                    // sharing a full name both match.
                    if (tempType != null && tempType.FullName.Equals(type.FullName))
                    {
                        results.Add(item);
                    }
                }
            }

            // A null type or no match yields an empty array, never null.
            return results.ToArray();
        }

        /// <summary>
        /// 使用指定的类型映射器对象和指定的对象值查找并返回所有
        /// 类型映射对象
        /// </summary>
        /// <param name="mapper">类型映射器对象</param>
        /// <param name="value">对象值</param>
        protected TypeMap[] FindAllMaps(TypeMapper mapper, object value)
        {
            List<TypeMap> results = new List<TypeMap>();
            object tempValue = null;

            if (mapper != null && value != null)
            {
                foreach (TypeMap item in _typeMaps)
                {
                    tempValue = item[mapper.MapperID];

                    // Uses the searched value's own Equals; a null mapper or value skips the
                    // search and returns an empty array.
                    if (value.Equals(tempValue))
                    {
                        results.Add(item);
                    }
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// 使用指定的类型映射器对象和指定的对象值查找并返回所有
        /// 类型映射对象
        /// </summary>
        /// <param name="mapper">类型映射器对象</param>
        /// <param name="value">对象值</param>
        /// <param name="comparer">对象值比较器</param>
        protected TypeMap[] FindAllMaps(TypeMapper mapper, object value, IComparer comparer)
        {
            List<TypeMap> results = new List<TypeMap>();
            object tempValue = null;

            if (mapper != null && value != null && comparer != null)
            {
                foreach (TypeMap item in _typeMaps)
                {
                    tempValue = item[mapper.MapperID];

                    // A zero from the comparer counts as a match; it receives the searched value
                    // first and the stored value second.
                    if (comparer.Compare(value, tempValue) == 0)
                    {
                        results.Add(item);
                    }
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// 使用.NET类型映射器查找指定类型的类型映射，未找到时
        /// 不注册新的类型映射
        /// </summary>
        /// <param name="type">默认类型映射的数据类型</param>
        /// <returns>指定类型的类型映射</returns>
        protected internal TypeMap FindDefaultMap(Type type)
        {
            return FindDefaultMap(type, false);
        }

        /// <summary>
        /// 使用.NET类型映射器查找指定类型的类型映射，并根据需要
        /// 决定是否默认注册基元类型类型映射
        /// </summary>
        /// <param name="type">默认类型映射的数据类型</param>
        /// <param name="registerIfNotExist">若要默认注册基元类型类型映射，则为true，否
        /// 则为false</param>
        /// <returns>指定类型的类型映射</returns>
        protected internal TypeMap FindDefaultMap(Type type, bool registerIfNotExist)
        {
            TypeMap result = null;

            if (type != null)
            {
                // The index is only filled by this method, so maps added through RegisterNew
                // directly are not found here.
                if (_typeIndexes.ContainsKey(type))
                {
                    result = _typeIndexes[type];
                }
                else
                {
                    if (registerIfNotExist)
                    {
                        // Stores the type under this mapper's ID; for the default Instance that is
                        // DotNetMapperID, which FindAllMaps(Type) reads.
                        result = RegisterNew(this, type);
                        // Keyed by the Type object itself, unlike FindAllMaps(Type), which
                        // compares full names.
                        _typeIndexes.Add(type, result);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 返回指定类型映射的索引位置
        /// </summary>
        /// <param name="typeMap">类型映射</param>
        protected int IndexOf(TypeMap typeMap)
        {
            // Returns -1 when the map is not registered, and RegisterAt rejects -1 as out of
            // range.
            return _typeMaps.IndexOf(typeMap);
        }

        /// <summary>
        /// 为指定的索引处的类型映射注册此类型映射
        /// </summary>
        /// <param name="index">索引位置</param>
        /// <param name="mapper">与此类型映射相关联的类型映射器</param>
        /// <param name="value">要设置的类型映射对象值</param>
        protected TypeMap RegisterAt(int index, TypeMapper mapper, object value)
        {
            TypeMap result = null;

            // The valid range is 0 to Count - 1; with three maps registered, index 3 fails this
            // check.
            if (index < 0 || index >= _typeMaps.Count)
            {
                ExceptionHelper.ThrowArgumentOutOfRange("index", index);
            }

            result = _typeMaps[index];
            // Adds this mapper's value to an existing map, linking it to what the map already
            // holds, such as a .NET type.
            result.Add(mapper, value);

            return result;
        }

        /// <summary>
        /// 注册一个没有任何其他类型映射对象的类型映射对象
        /// </summary>
        /// <param name="mapper">类型映射器</param>
        /// <param name="value">类型映射的对象值</param>
        protected TypeMap RegisterNew(TypeMapper mapper, object value)
        {
            // The new map joins the shared list before its value is added; the Type index is not
            // updated here.
            TypeMap result = new TypeMap(mapper, false);

            _typeMaps.Add(result);
            result.Add(mapper, value);

            return result;
        }

        /// <summary>
        /// 注册一个没有任何其他提供程序ID编号对象的类型映射对象
        /// </summary>
        /// <param name="typeMap">类型映射</param>
        protected void RegisterNew(TypeMap typeMap)
        {
            // Appends the map as given, adding no value and no index entry.
            _typeMaps.Add(typeMap);
        }

        /// <summary>
        /// 返回一个用于循环访问类型映射的枚举数
        /// </summary>
        /// <returns>
        /// 用于TypeMapper的枚举数
        /// </returns>
        public IEnumerator<TypeMap> GetEnumerator()
        {
            // Enumerates the static list, so every instance yields the same sequence; registering
            // a map during enumeration makes the List enumerator throw InvalidOperationException.
            return _typeMaps.GetEnumerator();
        }

        #region IEnumerator成员

        /// <summary>
        /// 返回一个用于循环访问类型映射的枚举数
        /// </summary>
        /// <returns>
        /// 用于TypeMapper的枚举数
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _typeMaps.GetEnumerator();
        }

        #endregion IEnumerator成员
    }
}
