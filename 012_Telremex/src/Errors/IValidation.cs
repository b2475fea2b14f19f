namespace Telremex.Errors
{
    /// <summary>
    /// 提供保证有效性的功能。
    /// </summary>
    public interface IValidation
    {
        /// <summary>
        /// 获取一个值，该值指示当前实例是数据有效的。
        /// </summary>
        /// <value>
        ///<c>true</c> 如果当前实例是数据有效的，则为 <c>true</c>；否则为 <c>false</c>。
        /// </value>
        /// <returns> 如果当前实例是数据有效的，则为 <see langword="true"/>；否则为 <see langword="false"/>。</returns>
        bool IsValid { get; }

        /// <summary>
        /// 验证当前类的实例数据有效性。
        /// </summary>
        void Validation();
    }
}
