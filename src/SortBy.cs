namespace ZALNERA.SSO.Utility
{
    /// <summary>
    /// 排序方式
    /// </summary>
    public enum SortBy
    {
        /// <summary>
        /// 升序
        /// </summary>
        Asc,
        /// <summary>
        /// 降序
        /// </summary>
        Desc
    }
}
