using System;

namespace Telremex.Collections.Security
{
    /// <summary>
    /// Представляет пару ключ-значение с возможностью доступа по чтению, записи и чтения/записи.
    /// </summary>
    /// <typeparam name="TKey">Тип ключа.</typeparam>
    /// <typeparam name="TValue">Тип значения.</typeparam>
    public class KeyValuePair<TKey, TValue>
    {
        /// <summary>
        /// Read and Write are tested as separate flag bits, so one access value can allow either,
        /// both or neither.
        /// </summary>
        private ItemAccess m_access;
        private TKey m_key;
        private TValue m_value;

        /// <summary>
        /// Получает или задает доступ к элементу.
        /// </summary>
        /// <value>Значения представляет собой ItemAccess.</value>
        public ItemAccess Access
        {
            get
            {
                return m_access;
            }
            // Only code inside this assembly can change access after construction.
            internal set
            {
                m_access = value;
            }
        }
        /// <summary>
        /// Возвращает ключ элемента.
        /// </summary>
        /// <value>Тип получаемого значения зависит от объявленного типа TKey.</value>
        public TKey Key
        {
            get
            {
                // The key is always readable whatever the access flags.
                return GetKey();
            }
        }
        /// <summary>
        /// Получает или задает значение элемента.
        /// </summary>
        /// <value>Тип задаваемого значения зависит от объявленного типа TValue.</value>
        public TValue Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue(value);
            }
        }
        /// <summary>
        /// Инициализирует новый экземпляр объекта KeyValuePair.
        /// </summary>
        /// <param name="access">Устанавливаемый доступ типа ItemAccess.</param>
        /// <param name="key">Устанавливаемый ключ.</param>
        /// <param name="value">Устанавливаемое значение.</param>
        public KeyValuePair(ItemAccess access, TKey key, TValue value)
        {
            m_access = access;
            m_key = key;
            m_value = value;
        }

        private TKey GetKey()
        {
            return m_key;
        }

        private TValue GetValue()
        {
            // Reading without the Read bit throws AccessViolationException instead of returning
            // the value.
            if ((m_access & ItemAccess.Read) == 0)
                throw new AccessViolationException("Доступ к элементу не имеет доступа к чтению.");
            return m_value;
        }

        private void SetValue(TValue value)
        {
            // Writing without the Write bit throws and leaves the stored value unchanged.
            if ((m_access & ItemAccess.Write) == 0)
                throw new AccessViolationException("Доступ к элементу не имеет доступа к записи.");
            m_value = value;
        }
    }
}
