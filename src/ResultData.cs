/*
 * Carries an operation's outcome as a typed data value, a message and a success flag. A new
 * instance starts with default(T), null and false.
 */
namespace ZALNERA.SSO.Utility
{ 
    public class ResultData<T>
    {
        private T _Data;
        private string _Message;
        private bool _Success;

        /// <summary>
        /// 结果集
        /// </summary>
        public T Data
        {
            get { return _Data; }
            set { _Data = value; }
        } 
        /// <summary>
        /// 消息
        /// </summary>
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        /// <summary>
        /// 是否成功标识
        /// </summary>
        public bool Success
        {
            get { return _Success; }
            set { _Success = value; }
        }
    }  
}
