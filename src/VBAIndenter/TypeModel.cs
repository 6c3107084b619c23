using System.ComponentModel;

namespace VBAIndenter
{
    /// <summary>
    /// Each Description attribute holds the display text for its member. The numbers are explicit,
    /// so reordering the members does not change stored values.
    /// </summary>
    public class TypeModel
    {
        /// <summary>
        /// 代码类型
        /// </summary>
        public enum CodeType
        {
            /// <summary>
            /// 文本
            /// </summary>
            [Description("文本")]
            Text = 0,

            /// <summary>
            /// C#
            /// </summary>
            [Description("CSharp")]
            CSharp = 1,

            /// <summary>
            /// VBA语句
            /// </summary>
            [Description("VBA语句")]
            Statement = 2,

            /// <summary>
            /// VBA函数或过程
            /// </summary>
            [Description("VBA函数或过程")]
            SubProcedure = 3,

            /// <summary>
            /// VBA标准模块
            /// </summary>
            [Description("VBA标准模块")]
            StandardModule = 4,

            /// <summary>
            /// VBA类模块
            /// </summary>
            [Description("VBA类模块")]
            ClassModule = 5
        }

        /// <summary>
        /// One snippet: its name, kind and body. Being a struct, it is copied on assignment, and
        /// unset strings are null.
        /// </summary>
        public struct VBACodePackage
        {
            /// <summary>
            /// 代码名称           
            /// </summary>            
            public string CodeName;

            /// <summary>
            /// 代码类型
            /// </summary>            
            public CodeType CodeType;

            ///<summary>
            ///代码正文
            ///</summary>
            public string CodeContent;
        }
    }
}
