namespace ZALNERA.Utility.CommandLine
{
    /// <summary>
    /// 命令的描述信息
    /// </summary>
    public interface ICommandLineMetadata
    {
        /// <summary>
        /// 命令名（可有多个）
        /// </summary>
        string[] Names { get; }

        /// <summary>
        /// 说明
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 帮助
        /// </summary>
        string Help { get; }

        /// <summary>
        /// 是否与指定的命令名匹配
        /// </summary>
        /// <param name="name">命令名</param>
        bool Match(string name);
    }
}
