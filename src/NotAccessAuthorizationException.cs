namespace ZALNERA.SSO.Utility
{
    using System;

    /// <summary>
    /// 没有访问系统的权限异常
    /// </summary>
    [Serializable]
    public class NotAccessAuthorizationException : Exception
    {
        #region ===================================== 属性 ================================
        /// <summary>
        /// 系统编号
        /// </summary>
        public string SystemCode { get; private set; }

        /// <summary>
        /// 用户编号
        /// </summary>
        public string UserID { get; private set; }
        #endregion

        #region ================================== 初始化 ==================================

        /// <summary>
        /// 没有访问系统的权限异常<br />
        /// <see cref="NotAccessAuthorizationException"/>
        /// </summary>
        public NotAccessAuthorizationException() : base("没有访问系统的权限") { }

        /// <summary>
        /// 没有访问系统的权限异常<br />
        /// <see cref="NotAccessAuthorizationException"/>
        /// </summary>
        /// <param name="message">异常说明</param>
        public NotAccessAuthorizationException(string message) : base(message)
        {
        }

        /// <summary>
        /// 没有访问系统的权限异常<br />
        /// <see cref="NotAccessAuthorizationException"/>
        /// </summary>
        /// <param name="systemCode">系统编号</param>
        /// <param name="userID">用户编号</param>
        /// <param name="message">异常说明</param>
        public NotAccessAuthorizationException(string systemCode, string userID, string message) : base(message)
        {
            // Only this constructor fills SystemCode and UserID. With the parameterless or
            // message-only constructors both stay null, so handlers should check them before use.
            // The default message text is used only by the parameterless constructor.
            this.SystemCode = systemCode;
            this.UserID = userID;
        }
        #endregion
    }
}
