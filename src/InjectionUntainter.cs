/*
 * Screens a string for SQL keyword fragments and reports true when none is found. SQLCheck picks
 * one of two pipe-separated keyword lists by type, turns every whitespace character into a space,
 * and flags the input when any fragment occurs anywhere in it, ignoring case.
 */
using System; 

namespace ZALNERA.SSO.Utility
{    /// <summary>
    /// Web服务器的安全技术包括授权、身份验证、审核、安全通道和私有僻名等！
    /// 
    /// 
    /// SQLCheck方法通过参数type来确定要排查的内容
    /// type=1表示目标字符串为Web表单的Request
    /// type=2表示目标字符串为查询字符串
    /// </summary>
    public class InjectionUntainter
    {
        #region SQL注入 危害

        /* 
        ※系统信息泄露  

            为了方便数据访问，数据库系统的角色往往设置为DBO或DBO_OWNER，在这种情况下，远程用户可以很方便的执行数据库系统级的任何操作，如列出当前系统中配置的所有帐号上请求调用远程命令等等 

        ※数据遭污染  

            如果一个用户能够重写应用程序的SQL代码语句并将之提交到数据库上执行，那么理论上而言该用户无疑能够更改当前系统数据库中的任何一个数据 
 
        ※导致拒服务  

            当漏洞导致攻击者用他选择的更改值替变量时，此时系统可能产生错误或应用无法再提供所需的服务 

        ※数据被删除  

            网站以及应用程序可以正常使用是因为他能够查询并获得用户的变量，如果用户能够将这些根据条件获得变量的语句删除，那么整个网站以及应用程序会立刻陷入崩溃 

        ※特权提升  

            数据库系统的管理员一般都是设置为DBO或DBO_OWENER，如果远程用户能够执行这些角色做的操作，这个WEB应用就被提升成为管理员的权限。
        */
        #endregion

        /// <summary>
        /// 对提交至网站的数据进行安全检测
        /// </summary>
        /// <param name="target">对那个目标进行筛选</param>
        /// <param name="type">目标的类型</param>
        /// <returns>如果遭受攻击则返回false，否则返回true</returns>
        public static bool SQLCheck(string target, int type)
        {
            string key;
              
            // Type 1 uses fragments that end in a space, such as "exec ". Any other type value
            // falls to the second list, which also has bare words such as "and" and "*". Fragments
            // are matched as substrings, so a keyword inside a longer word also counts.
            if (type == 1)
                key = "exec |insert |select |delete |update |count |chr |mid |master |truncate |char |declare |--|'|;";
            else
                key = "'|and|exec|insert|select|delete|update|count|*|chr|mid|master|truncate|char|declare";              

            bool returnValue = true;
            try
            {
                // Empty input skips the scan and returns true. Null gets past this test, and
                // Regex.Replace then throws, which the catch turns into false.
                if (target != "")
                {
                    string[] sqlInjectionKey = key.Split('|');
                    // With this step "select\tname" still contains the type-1 fragment "select ".
                    target = System.Text.RegularExpressions.Regex.Replace(target, @"\s", " ");

                    // The loop keeps going after a hit; the result can only change from true to
                    // false.
                    foreach (string key_word in sqlInjectionKey)
                    {    
                        if (target.IndexOf(key_word, StringComparison.OrdinalIgnoreCase) >= 0)//对每个关键词执行检索和检测如果在target字符串中发现了其中一个存在
                        {
                            //说明这就是攻击目标了
                            returnValue = false;
                        }
                    }
                }
            }
            catch
            {
                // Any exception counts as a failed check.
                returnValue = false;
            } 

            return returnValue;
        }
    }
}
