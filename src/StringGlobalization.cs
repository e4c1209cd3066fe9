/*
 * Holds the permission names and log-message templates as public string constants. A static
 * constructor uses reflection to copy every public static field into a dictionary keyed by field
 * name, so callers can read a text by its field name at runtime through Get. Because the
 * dictionary is filled once, when the type is first used, it also holds constants declared after
 * the constructor, such as NoAccessFeature.
 */
using System.Collections.Generic;

namespace ZALNERA.SSO.Utility
{
    /// <summary>
    /// 全球化相关内容，通过反射将一批字段添加到字典中，通过key值读取value
    /// </summary>
    public class StringGlobalization
    {

        #region 资源权限

        //系统列表
        public const string RIGHT_SystemList = "系统列表";
        /// <summary>
        /// Sub-permissions are named after their parent group with a suffix, so
        /// RIGHT_SystemList_EditSystem belongs under RIGHT_SystemList.
        /// </summary>
        public const string RIGHT_SystemList_AccessSystemListPages = "访问系统列表页面";
        public const string RIGHT_SystemList_OnlyAccessAuthorizedSystem = "仅能够访问自己授权的系统和部门";
        public const string RIGHT_SystemList_CreateNewSystem = "新建系统/访问增加系统页面";
        public const string RIGHT_SystemList_EditSystem = "编辑系统";
        public const string RIGHT_SystemList_DeleteSystem = "删除系统";
        public const string RIGHT_SystemList_CategoryManage = "访问分类管理页面";

        //日志
        public const string RIGHT_Log = "日志";
        public const string RIGHT_Log_AccessLogListPages = "访问系统日志页面";

        //账户
        public const string RIGHT_UserAccount = "用户帐户";
        public const string RIGHT_UserAccount_AccessAccountPolicyPages = "访问账户策略页面";
        public const string RIGHT_UserAccount_AccessUserAccountListPages = "访问用户帐户页面";
        public const string RIGHT_UserAccount_EditAccountAccess = "修改用户账户";

        //凭证
        public const string RIGHT_AccessPolicy = "凭证策略";
        public const string RIGHT_AccessPolicy_AccessPolicyListPages = "访问凭证策略页面";

        //用户查询
        public const string RIGHT_UserList = "用户查询";
        public const string RIGHT_UserList_AccessUserListPages = "访问用户查询页面";

        //系统配置
        public const string RIGHT_SystemSetting = "系统配置";
        public const string RIGHT_SystemSetting_AccessSystemSettingListPages = "访问系统配置页面";
        public const string RIGHT_SystemSetting_CreateNewSystemSetting = "新建系统配置";

        //角色
        public const string RIGHT_Roles = "角色";
        public const string RIGHT_Groups = "用户组";
        public const string RIGHT_Groups_DeleteUserGroups = "删除用户组";
        public const string RIGHT_Groups_CreateUserGroups = "添加用户组";
        public const string RIGHT_Groups_ViewAllUserGroups = "查看所有用户组";
        public const string RIGHT_Roles_ViewRoles = "访问角色页面";
        public const string RIGHT_Roles_EditRoles = "编辑角色";

        //用户修改授权
        public const string RIGHT_UserList_AccessAdminPages = "修改用户授权";

        //密码
        public const string RIGHT_Password = "密码";
        public const string RIGHT_Password_AccessResetPasswordPages = "访问重置密码页面";

        //系统升级
        public const string RIGHT_SystemUpgrade = "系统升级管理";
        /// <summary>
        /// Shares its text with RIGHT_SystemUpgrade, but the dictionary key is the field name, so
        /// both entries exist and Get returns the same text for either key.
        /// </summary>
        public const string RIGHT_SystemUpgrade_SystemUpgradePages = "系统升级管理";
        #endregion//资源权限


        #region 日志全球化
        /// <summary>
        /// Templates take string.Format-style placeholders, so LoginSuccessLog formatted with
        /// "admin" gives "用户 admin 登录成功".
        /// </summary>
        public const string LoginSuccessLog = "用户 {0} 登录成功";
        public const string LoginFailLog = "用户 {0} 登录失败";
        public const string ModifyPasswordLog = "{0}";
        public const string ResetPasswordLog = "{0}";
        /// <summary>
        /// The placeholders are not in order: arguments (user, id, name) give "用户 user 新增系统
        /// name(id)", with the name shown before the id in brackets.
        /// </summary>
        public const string AddConnectedSystemLog = "用户 {0} 新增系统 {2}({1})";
        public const string ModifyConnectedSystemLog = "用户 {0} 编辑系统 {2}({1})";
        public const string DeleteConnectedSystemLog = "删除系统 {0}";
        public const string ModifyPolicyLog = "用户 {0} 修改策略 {2}({1})";
        public const string ModifyAccountLog = "用户 {0} 编辑用户 {2}({1})";
        public const string ModifyMaxPwdAge = "用户 {0} 编辑密码策略为 {1} 天";
        public const string ModifyAuthUserRights = "用户 {0} 编辑账户授权 {1} {2}";
        public const string ModifyAuthUserRightOrgs = "用户 {0} 编辑用户授权部门 {1} {2}";
        /// <summary>
        /// Unlike AddConnectedSystemLog, the bracketed value here is {2}, so the second argument
        /// comes before the brackets.
        /// </summary>
        public const string DeleteCategory = "用户 {0} 删除分类 {1}({2})";
        public const string ModifyRoleRights = "用户 {0} 编辑角色权限 {1}";
        public const string SetOrgAllowAccessSystem = "用户 {0} 设置部门 {1} 允许访问系统 {2}";
        public const string SetOrgNoAccessSystem = "用户 {0} 设置部门 {1} 禁止访问系统 {2}";
        public const string SetOrgsAccessSystem = "用户 {0} 设置一批部门({1}个)访问系统 {2}";
        public const string SetOrgAndChildAllowAccessSystem = "用户 {0} 设置部门 {1} 连同子部门允许访问系统 {2}";
        public const string SetOrgAndChildNoAccessSystem = "用户 {0} 设置部门 {1} 连同子部门禁止访问系统 {2}";
        public const string SetPositionsAccessSystem = "用户 {0} 设置一批岗位({1}个)访问系统 {2}";
        public const string SetGroupsAccessSystem = "用户 {0} 设置一批用户组({1}个)访问系统 {2}";
        public const string SetUsersAccessSystem = "用户 {0} 设置一批用户({1}个)访问系统 {2}";
        public const string SetUsersAllowAccessSystem = "设置用户 {0} 允许访问系统 {1}";
        public const string SetUsersNoAccessSystem = "设置用户 {0} 禁止访问系统 {1}";


        #endregion//日志全球化

        #region 字典

        /// <summary>
        /// Maps field name to text and is written only by the static constructor, so it is only
        /// read after type initialization.
        /// </summary>
        private static readonly Dictionary<string,string> _dictionary;
        static StringGlobalization()
        {
            _dictionary = new Dictionary<string, string>();
            // Public and Static pick up the const fields, which are static literals. The private
            // _dictionary field is left out because it is not public.
            System.Reflection.FieldInfo[] fields = typeof(StringGlobalization).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.GetField);
            foreach (System.Reflection.FieldInfo fi in fields)
            {
                // Field names are unique within the type, so Dictionary.Add cannot hit a duplicate
                // key here.
                if (!string.IsNullOrEmpty(fi.Name))
                {
                    // Passing null to GetValue is how a static field is read. ToString is called
                    // on the value, so any public static field added here must hold a non-null
                    // value.
                    _dictionary.Add(fi.Name,fi.GetValue(null).ToString());
                }
            }
        }

        /// <summary>
        /// Looks up the text by exact, case-sensitive field name. A null key fails in ContainsKey
        /// rather than returning empty.
        /// </summary>
        public static string Get(string key)
        {
            if (_dictionary.ContainsKey(key))
            {
                return _dictionary[key];
            }
            // An unknown key yields an empty string, not an exception, so a misspelt name shows up
            // as blank text.
            return string.Empty;
        }

        #endregion//字典

        /// <summary>
        /// Declared after the constructor but still placed in the dictionary, because reflection
        /// reads all fields regardless of their order in the source.
        /// </summary>
        public const string NoAccessFeature = "您没有访问该功的权限";

    }
}
