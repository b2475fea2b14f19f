using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telremex.Collections.Generic
{
	/// <summary>
	/// 複数のキーで格納されたオブジェクトにアクセスできるコレクションを表します。
	/// </summary>
	/// <typeparam name="TKey">キーの型。</typeparam>
	/// <typeparam name="TItem">コレクションに格納する要素の型。</typeparam>
	[Serializable()]
	[DebuggerDisplay("Count = {Count}")]
	[System.Runtime.InteropServices.ComVisible(false)]
	public abstract class MultiKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem>
	{
        /// <summary>
        /// 参照キーと親キーの連想リストを表します。
        /// </summary>
        private Dictionary<object, TKey> MasterKeys = null;
        /// <summary>
        /// 主キーを指定して項目の取得や設定を行うオブジェクトを表します。
        /// </summary>
        private KeyAccessor keyAccessor;
        /// <summary>
        /// 指定した番号にある項目の取得や設定を行うオブジェクトを表します。
        /// </summary>
        private IndexAccessor indexAccessor;
        /// <summary>
        /// 参照キーを指定して親キーを取得するオブジェクトを表します。
        /// </summary>
        private MasterKeyAccessor masterKeyAccessor;
		/// <summary>
		/// 配列インデクサのように、キーの値を指定して項目の取得や設定を行います。
		/// </summary>
        /// <param name="key">キー、または参照キー。</param>
		/// <returns>値が<paramref name="key" />のキーに関連付けられている要素。</returns>
		/// <exception cref="ArgumentNullException"><paramref name="key" />が<see langword="null"/>です。</exception>
		/// <exception cref="KeyNotFoundException">プロパティの取得が行われ、<paramref name="key" />のキーが見つかりませんでした。</exception>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TItem this[object key]
		{
			get
			{
				return this.GetItemWithKey(key);
			}
			set
			{
				this.SetItemWithKey(key, value);
			}
		}
		/// <summary>
		/// 主キーを指定して項目の取得や設定を行うプロパティを取得します。
		/// </summary>
		public KeyAccessor Key
		{
			get
			{
				return this.keyAccessor;
			}
		}
		/// <summary>
		///  指定した番号にある項目の取得や設定を行うプロパティを取得します。
		/// </summary>
		public IndexAccessor Index
		{
			get
			{
				return this.indexAccessor;
			}
		}
		/// <summary>
		/// 参照キーを指定して親キーを取得するプロパティを取得します。
		/// </summary>
		public MasterKeyAccessor MasterKey
		{
			get
			{
				return this.masterKeyAccessor;
			}
		}
		/// <summary>
		/// コレクション内の主キーを格納するコレクションを取得します。
		/// </summary>
		public ICollection<TKey> Keys
		{
			get
			{
				return this.Dictionary.Keys;
			}
		}
        /// <summary>
        /// コレクション内の参照キーを格納するコレクションを取得します。
        /// </summary>
        public ICollection<object> ReferenceKeys
        {
            get
            {
                return this.MasterKeys.Keys;
            }
        }
		/// <summary>
		/// コレクション内のすべてのキーを格納するコレクションを取得します。
		/// </summary>
		public ICollection AllKeys
		{
			get
			{
				return this.GetAllKeys();
			}
		}
		/// <summary>
        /// コレクション内の項目と、それに対応する主キーが格納された、実装関数を呼び出すための<see cref="IDictionary{TKey, TItem}" />を取得します。
		/// </summary>
		protected IDictionary<TKey, TItem> Dictionary
		{
			get
			{
				// A fresh dictionary built from the current items is returned while the base has
				// not built its lookup table yet, for example below the creation threshold; it is
				// not stored, so changes made to it are lost.
				if (base.Dictionary == null)
				{
					Dictionary<TKey, TItem> dict = new Dictionary<TKey, TItem>(this.Comparer);
					foreach (TItem item in this)
					{
						TKey itemKey = this.GetKeyForItem(item);
						if (itemKey != null)
						{
							dict[itemKey] = item;
						}
					}
					return dict;
				}
				return base.Dictionary;
			}
		}

		/// <summary>
		/// <see cref="MultiKeyedCollection{TKey, TItem}" />クラスの新しいインスタンスを初期化します。
		/// </summary>
		public MultiKeyedCollection()
		{
			this.Initialize();
		}

		/// <summary>
		/// <see cref="MultiKeyedCollection{TKey, TItem}" />クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="comparer">キーの等値比較に使用する<see cref="IEqualityComparer{TKey}" />実装、または<see langword="null" />。<paramref name="comparer" />が<see langword="null" />の場合、標準の等値比較が使用されます。</param>
        public MultiKeyedCollection(IEqualityComparer<TKey> comparer)
            : base(comparer)
		{
			this.Initialize();
		}

		/// <summary>
		/// <see cref="MultiKeyedCollection{TKey, TItem}" />クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="comparer">キーの等値比較に使用する<see cref="IEqualityComparer{TKey}" />実装、または<see langword="null" />。<paramref name="comparer" />が<see langword="null" />の場合、標準の等値比較が使用されます。</param>
		/// <param name="dictionaryCreationThreshold">コレクション内のハッシュ テーブルを生成するときの初期化してきされているリストのサイズ。<paramref name="dictionaryCreationThreshold" />には、0 以上の数値を指定できます。<paramref name="dictionaryCreationThreshold" /> が -1 の場合、コレクション内でハッシュ テーブルが決して作成されることはなく、要素の検索は線形アルゴリズムを使用して実行されます。</param>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="dictionaryCreationThreshold" /> が -1 未満の値に設定されます。</exception>
		public MultiKeyedCollection(IEqualityComparer<TKey> comparer, int dictionaryCreationThreshold)
            : base(comparer, dictionaryCreationThreshold)
		{
			this.Initialize();
		}
        /// <summary>
        /// このコレクション オブジェクトからすべての要素を削除します。
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            // Reference keys are cleared after the items, because otherwise every one of them
            // would point to a primary key that no longer exists.
            this.MasterKeys.Clear();
        }
		/// <summary>
        /// <see cref="MultiKeyedCollection{TKey, TItem}" />インスタンス内の指定した主キーを含む項目を削除します。
		/// </summary>
        /// <param name="key">削除する項目の主キー。</param>
		/// <returns>項目が削除された場合は<see langword="true"/>。それ以外は<see langword="false"/>。</returns>
		/// <exception cref="ArgumentNullException"><paramref name="key" />が<see langword="null"/>です。</exception>
		/// <exception cref="KeyNotFoundException">指定されたキーが見つかりません。</exception>
		public new bool Remove(TKey key)
		{
            // コレクションから指定した主キーを含む要素が削除された場合は、
            // それに関連する参照キーも削除します。
            TItem item = base[key];
            // The item is read before removal so a missing key throws KeyNotFoundException from
            // the indexer instead of returning false; reference keys are dropped only after the
            // base removal succeeds.
            bool r = base.Remove(key);
            if (r)
            {
                this.RemoveRefKeysWithMasterKey(key);
            }
            return r;

		}
        /// <summary>
        /// <see cref="MultiKeyedCollection{TKey, TItem}" />インスタンスから特定のオブジェクトを削除します。
        /// </summary>
        /// <param name="item">
        /// コレクションから削除する<see cref="MultiKeyedCollection{TKey, TItem}" />インスタンス。
        ///     コレクション内に存在しない場合は<see langword="false"/>。それ以外は<see langword="true"/>。
        /// </param>
        /// <returns>項目が削除された場合は<see langword="true"/>。それ以外は<see langword="false"/>。</returns>
        public new bool Remove(TItem item)
        {
            // コレクションから指定したオブジェクトを削除できた場合は、
            // そのオブジェクトのすべてのキーを削除キーに指定します。
            bool r = base.Remove(item);
            if (r)
            {
                // The primary key is recomputed from the removed item, so GetKeyForItem must give
                // the same key after removal as before.
                this.RemoveRefKeysWithMasterKey(this.GetKeyForItem(item));
            }
            return r;
        }
        /// <summary>
        /// <see cref="MultiKeyedCollection{TKey, TItem}" />インスタンスから指定したインデックスにある要素を削除します。
        /// </summary>
        /// <param name="index">削除する要素の、0 から始まるインデックス。</param>
        public new void RemoveAt(int index)
        {
            // 指定したインデックスのオブジェクトからそのキーを取得します。
            TItem item = base[index];
            // The item is read before removal because its key is needed afterwards to find the
            // reference keys that pointed to it.
            base.RemoveAt(index);
            // コレクション内から、そのキーに関連する参照キーをすべて削除します。
            this.RemoveRefKeysWithMasterKey(this.GetKeyForItem(item));
        }
        /// <summary>
        /// <see cref="MultiKeyedCollection{TKey, TItem}" />インスタンス内の指定した主キーまたは参照キーを含む項目を削除します。
        /// </summary>
        /// <param name="key">削除する項目の主キー、または参照キー。</param>
        /// <returns>項目が削除された場合は<see langword="true"/>。それ以外は<see langword="false"/>。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="key" />が<see langword="null"/>です。</exception>
        /// <exception cref="KeyNotFoundException">指定されたキーが見つかりません。</exception>
        public bool RemoveWithKey(object key)
        {
            // GetItemWithKey resolves either kind of key to the item, so removal then goes through
            // the item, not the key.
            TItem item = this.GetItemWithKey(key);
            bool r = base.Remove(item);
            if (r)
            {
                this.RemoveRefKeysWithMasterKey(this.GetKeyForItem(item));
            }
            return r;
        }
        /// <summary>
        /// 参照キーを追加します。
        /// </summary>
        /// <param name="primaryKey">参照するメインキー。既に<see cref="MultiKeyedCollection{TKey, TItem}" />内に存在する必要がありあす。</param>
        /// <param name="newKey">追加する参照キー。</param>
        /// <exception cref="ArgumentNullException"><paramref name="newKey" />が<see langword="null"/>です。</exception>
        /// <exception cref="ArgumentException">参照キーが既に登録されています。 -または- <paramref name="primaryKey" />が既にキーとして登録されています。 -または- <paramref name="primaryKey" />にメインキーである<see cref="MultiKeyedCollection{TKey, TItem}" />内に存在します。</exception>
        /// <exception cref="KeyNotFoundException"><paramref name="primaryKey" />が<see cref="MultiKeyedCollection{TKey, TItem}" />内に存在しません。</exception>
        public void AddRefKey(TKey primaryKey, object newKey)
        {
            if (newKey == null) throw new ArgumentNullException("newKey");
            if (!this.Contains(primaryKey))
            {
                throw new System.Collections.Generic.KeyNotFoundException(Properties.Resources.KeyNotFoundExeption_NotContainsPrimaryKey);
            }
            // A candidate whose runtime type is exactly TKey is checked against primary keys too,
            // so a reference key never shadows a primary key; a subtype of TKey skips this check.
            if ((newKey.GetType().Equals(typeof(TKey)) && this.Contains((TKey)newKey)) || this.MasterKeys.ContainsKey(newKey))
            {
                throw new ArgumentException(Properties.Resources.ArgumentExeption_DuplicatedKey);
            }
            // Several reference keys may point to one primary key, but each reference key maps to
            // exactly one primary key.
            this.MasterKeys.Add(newKey, primaryKey);
        }
        /// <summary>
        /// すべての参照キーを削除します。
        /// </summary>
        public void ClearRefKeys()
        {
            this.MasterKeys.Clear();
        }
        /// <summary>
        /// 指定した参照キーが含まれているかどうかを判断します。
        /// </summary>
        /// <param name="key">検索する参照キー。</param>
        /// <returns>キーが含まれている場合は <see langword="true"/>。それ以外の場合は <see langword="false"/>。</returns>
        public bool ContainsRefKey(object key)
        {
            return this.MasterKeys.ContainsKey(key);
        }
        /// <summary>
        /// 指定した参照キーを削除します。
        /// </summary>
        /// <param name="key">削除する参照キー。</param>
        /// <returns>キーが削除された場合は<see langword="true"/>。それ以外は<see langword="false"/>。</returns>
        public bool RemoveRefKey(object key)
        {
            return this.MasterKeys.Remove(key);
        }
        /// <summary>
        /// 指定した主キーに関連する参照キーを削除します。
        /// </summary>
        /// <param name="key">削除する項目の主キー。</param>
        /// <returns>常に<see langword="false"/>。</returns>
        public bool RemoveRefKeysWithMasterKey(TKey key)
        {
            bool containsKey = false;
            // The keys are copied into an array first because removing entries while enumerating
            // MasterKeys would invalidate the enumerator.
            object[] refKeys = this.GetReferenceKeys(key);
            foreach (object refKey in refKeys)
            {
                this.RemoveRefKey(refKey);
            }
            // containsKey is never assigned after its declaration, so the result is always false
            // whether or not keys were removed.
            return containsKey;
        }
        /// <summary>
        /// 指定した参照キーに関連する主キーを取得します。
        /// </summary>
        /// <param name="refKey">主キーを取得する参照キー。</param>
        /// <returns>参照キーに関連する主キー。</returns>
        public virtual TKey GetMasterKey(object refKey)
        {
            return this.MasterKeys[refKey];
        }

        /// <summary>
        /// 指定した主キーまたは参照キーを含む項目を取得します。
        /// <para>
        /// 指定した主キー、または参照キーを含む項目が見つからない場合は、<see cref="KeyNotFoundException" />をスローします。
        /// </para>
        /// </summary>
        /// <param name="key">取得する項目の主キー、または参照キー。</param>
        /// <returns>コレクション内の、指定した主キー、または参照キーを含む項目。</returns>
        /// <exception cref="ArgumentNullException"><paramref name="key" />が<see langword="null"/>です。</exception>
        /// <exception cref="KeyNotFoundException">指定されたキーが見つかりません。</exception>
        protected virtual TItem GetItemWithKey(object key)
        {
            if (key == null) throw new ArgumentNullException("key");
            // Only an exact runtime type match with TKey is tried as a primary key; any other
            // object, including a TKey subtype, is looked up only as a reference key.
            if (key.GetType().Equals(typeof(TKey)))
            {
                TKey pkey = (TKey)key;
                if (this.Contains(pkey))
                {
                    return base[pkey];
                }
            }
            // A key that has the type of TKey but is not a primary key still falls through to the
            // reference-key lookup.
            if (MasterKeys.ContainsKey(key))
            {
                TKey pkey = MasterKeys[key];
                // A reference key whose primary key is no longer present is treated as not found
                // rather than left to fail in the base indexer.
                if (this.Contains(pkey))
                {
                    return base[pkey];
                }
            }

            throw new System.Collections.Generic.KeyNotFoundException(Properties.Resources.KeyNotFoundExeption_CollectionNotContainsKey);
        }
        /// <summary>
		/// 参照キーと親キーの連想配列内から、指定した親キーを参照している参照キーを取得します。
		/// </summary>
		/// <param name="key">参照する親キー。</param>
		/// <returns>対応する参照キーの一覧。</returns>
		protected virtual object[] GetReferenceKeys(TKey key)
		{
            ArrayList refKeys = new ArrayList();
			foreach (KeyValuePair<object, TKey> masterKey in this.MasterKeys)
			{
				// Matching uses the collection's comparer, so reference keys are found for any key
				// the collection treats as equal.
				if (this.KeyEquals(masterKey.Value, key))
				{
					refKeys.Add(masterKey.Key);
				}
			}
            return refKeys.ToArray();
        }
        /// <summary>
        /// 主キーから参照キを含めたすべてのキーの一覧を取得します。
        /// </summary>
        /// <returns>すべてのキーの一覧。</returns>
        protected virtual ICollection GetAllKeys()
        {
            // Primary keys come first, then reference keys, in the order each dictionary
            // enumerates them.
            ArrayList keys = new ArrayList();
            foreach (TKey key in Dictionary.Keys)
            {
                keys.Add(key);
            }
            foreach (object refKey in this.MasterKeys.Keys)
            {
                keys.Add(refKey);
            }
            return ArrayList.ReadOnly(keys);
        }
		/// <summary>
		/// 指定した位置にある要素を置き換えます。
		/// </summary>
		/// <param name="index">置き換える要素の、0 から始まるインデックス。</param>
		/// <param name="item">指定した位置に格納する新しい値。</param>
		/// <exception cref="ArgumentException">コレクション内ですでに主キーとして登録されています。</exception>
        protected override void SetItem(int index, TItem item)
        {
            TItem oldItem = base[index];
            TKey oldKey = GetKeyForItem(oldItem);
            TKey newKey = GetKeyForItem(item);
            // The item being replaced is excluded, so setting an item with its own key is allowed
            // while a key held by any other item is rejected.
            if (ContainsMasterKey(newKey, oldItem))
            {
                throw new ArgumentException(Properties.Resources.ArgumentExeption_DuplicatedKey, "item");
            }

            // Reference keys follow a primary key only while it stays the same; when the key
            // changes they are dropped before the replacement instead of being moved to the new
            // key.
            if (!this.KeyEquals(oldKey, newKey))
            {
                this.RemoveRefKeysWithMasterKey(oldKey);
            }

            base.SetItem(index, item);
        }
        /// <summary>
        /// 指定した主キーまたは参照キーを含む要素を置き換えます。
        /// </summary>
        /// <param name="key">置き換える要素の主キー、または参照キー。</param>
        /// <param name="value">指定した位置に格納する新しい値。</param>
        /// <exception cref="ArgumentNullException"><paramref name="key" />が<see langword="null"/>です。</exception>
        /// <exception cref="ArgumentException">主キーが変更されます。</exception>
        /// <exception cref="KeyNotFoundException">指定されたキーが見つかりません。</exception>
        protected virtual void SetItemWithKey(object key, TItem value)
        {
            TItem item = this.GetItemWithKey(key);
            int index = this.IndexOf(item);
            // Replacement by key may not change the primary key, so the key lookup still finds the
            // same item afterwards.
            if (!this.KeyEquals(this.GetKeyForItem(item), this.GetKeyForItem(value)))
            {
                throw new ArgumentException(Properties.Resources.ArgumentExeption_DoNotChangeKey);
            }
            // Assigning through IList routes to the overridden SetItem, which runs the
            // duplicate-key check and the base key bookkeeping.
            IList<TItem> list = this;
            list[index] = value;
        }

        /// <summary>
        /// コレクションに、指定した値と等しい要素が含まれているかどうかを判断します。
        /// </summary>
        /// <param name="key">コレクションに存在するかどうか調べるキー。</param>
        /// <param name="exception">存在を無視する要素。</param>
        /// <returns>
        /// <para>コレクションに、指定した値と等しい要素が含まれている場合は<see langword="true"/>。それ以外の場合は<see langword="false"/>。</para>
        /// </returns>
		protected bool ContainsMasterKey(TKey key, TItem exception)
		{
			foreach (TItem item in this)
			{
				// The excluded item is matched with Equals, so another item equal to it by Equals
				// is skipped as well.
				if (this.KeyEquals(this.GetKeyForItem(item), key) && !item.Equals(exception))
				{
					return true;
				}
			}
			return false;
		}
        /// <summary>
        /// コレクションに、指定した値と等しい要素が含まれているかどうかを判断します。
        /// </summary>
        /// <param name="key">コレクションに存在するかどうか調べるキー。</param>
        /// <param name="exception">存在を無視する要素。</param>
        /// <returns>
        /// <para>コレクションに、指定した値と等しい要素が含まれている場合は<see langword="true"/>。それ以外の場合は<see langword="false"/>。</para>
        /// </returns>
        protected bool ContainsMasterKey(TKey key, List<TItem> exception)
        {
            foreach (TItem item in this)
            {
                if (this.KeyEquals(this.GetKeyForItem(item), key))
                {
                    // A null exclusion list means no item is skipped.
                    if (exception == null || !exception.Contains(item))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// キーが等しいかどうかを判定します
        /// </summary>
        /// <param name="key1">比較するキー</param>
        /// <param name="key2">比較するキー</param>
        /// <returns>キーが等しいかどうか</returns>
		protected bool KeyEquals(TKey key1, TKey key2)
		{
			// Comparer is the comparer passed to the constructor, or the default one when none was
			// given, so key matching here agrees with the base collection.
			return this.Comparer.Equals(key1, key2);
		}

		/// <summary>
		/// 初期化します。
		/// </summary>
		private void Initialize()
		{
			// MasterKeys must exist before the accessors are made, because MasterKeyAccessor holds
			// this same dictionary instance and sees later changes.
			MasterKeys = new Dictionary<object, TKey>();
			keyAccessor = new KeyAccessor(this);
			indexAccessor = new IndexAccessor(this);
			masterKeyAccessor = new MasterKeyAccessor(MasterKeys);
		}

		/// <summary>
		/// <see cref="MultiKeyedCollection{TKey, TItem}" />インスタンスの用コレクションのクラスを提供します。
		/// </summary>
		public sealed class IndexAccessor
		{
			private MultiKeyedCollection<TKey, TItem> owner;
			private IList<TItem> collection;

			/// <summary>
			/// 指定した番号にある要素を取得または設定します。
			/// </summary>
			/// <param name="index">取得または設定する要素の、0 から始まるインデックス。</param>
			/// <returns>指定したインデックスを持つ要素。</returns>
			/// <exception cref="ArgumentOutOfRangeException"><paramref name="index" /> は0以下か、集合の数以上です。</exception>
			public TItem this[int index]
			{
				get
				{
					return collection[index];
				}
				set
				{
					// Writes go through the owner's SetItem so the duplicate check and
					// reference-key cleanup run; reads use the plain list view.
					owner.SetItem(index, value);
				}
			}

			/// <summary>
			/// <see cref="MultiKeyedCollection{TKey, TItem}.IndexAccessor" />クラスの新しいインスタンスを初期化します。
			/// </summary>
			/// <param name="owner">所属する<see cref="MultiKeyedCollection{TKey, TItem}" />インスタンス。</param>
			internal IndexAccessor(MultiKeyedCollection<TKey, TItem> owner)
			{
				this.owner = owner;
				this.collection = owner;
			}
		}
        /// <summary>
        /// <see cref="MultiKeyedCollection{TKey, TItem}" />インスタンスの用コレクションのクラスを提供します。
        /// </summary>
        public sealed class MasterKeyAccessor
        {
            private Dictionary<object, TKey> collection;

            /// <summary>
            /// 参照キーと親キーの連想配列から、参照キーから親キーを取得します。
            /// </summary>
            /// <param name="refKey">親キーを寛すするための参照キー。</param>
            /// <returns>参照キーから参照された親キー。</returns>
            public TKey this[object refKey]
            {
                get
                {
                    // A reference key that is not registered throws KeyNotFoundException from the
                    // dictionary.
                    return collection[refKey];
                }
            }
            internal MasterKeyAccessor(Dictionary<object, TKey> collection)
            {
                this.collection = collection;
            }
        }

		/// <summary>
		/// <see cref="MultiKeyedCollection{TKey, TItem}" />インスタンスの用コレクションのクラスを提供します。
		/// </summary>
		public sealed class KeyAccessor
		{
			private MultiKeyedCollection<TKey, TItem> owner_;

			/// <summary>
			/// 配列インデクサのように、キーの値を指定して項目の取得や設定を行います。
			/// </summary>
			/// <param name="key">主キー、または参照キー。</param>
			/// <returns>値が<paramref name="key" />の主キー、または参照キーに関連付けられている要素。</returns>
			/// <exception cref="ArgumentNullException"><paramref name="key" />が<see langword="null"/>です。</exception>
			/// <exception cref="KeyNotFoundException">プロパティの取得が行われ、<paramref name="key" />の主キー、または参照キーが見つかりませんでした。</exception>
			public TItem this[object key]
			{
				get
				{
					return this.owner_.GetItemWithKey(key);
				}
				set
				{
					this.owner_.SetItemWithKey(key, value);
				}
			}
			/// <summary>
			/// <see cref="MultiKeyedCollection{TKey, TItem}.KeyAccessor" />クラスの新しいインスタンスを初期化します。
			/// </summary>
			/// <param name="owner">所属する<see cref="MultiKeyedCollection{TKey, TItem}" />インスタンス。</param>
			internal KeyAccessor(MultiKeyedCollection<TKey, TItem> owner)
			{
				this.owner_ = owner;
			}
		}
	}
}
