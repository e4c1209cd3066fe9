namespace ZALNERA.SSO.Utility
{
    /// <summary>
    /// 错误编号
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// 没有访问系统的权限
        /// </summary>
        NotAccessAuthorization = 1
    }
}
