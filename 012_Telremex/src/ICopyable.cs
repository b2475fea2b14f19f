namespace Telremex
{
    /// <summary>
    /// 提供复制的功能。
    /// </summary>
    public interface ICopyable
    {
        /// <summary>
        /// Copies this instance to the specified obj.
        /// </summary>
        /// <param name="obj">The obj.</param>
        void Copy(object obj);
    }
}
