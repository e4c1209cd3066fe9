/*
 * Describes one sort column with its field name, display name and direction, and can be
 * serialized.
 */
using System;

namespace ZALNERA.SSO.Utility
{

    [Serializable]
    public class SQLOrderField
    {
        /// <summary>
        /// 需要排序的字段名称
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string CaptionName { get; set; }

        public SortBy SortBy { get; set; }

        public bool Valid
        {
            get
            {
                // Only the field name decides validity; an empty caption is allowed.
                return !string.IsNullOrEmpty(FieldName);
            }
        }
    }   
}
