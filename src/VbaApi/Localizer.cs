using System.Collections.Generic;
using System.Globalization;

namespace VbaApi
{
    /// <summary>
    /// Gives the caption for a text key in the user's UI language: the Chinese table for zh
    /// cultures, the English one for every other, and the fallback for a key that neither knows.
    /// </summary>
    internal sealed class Localizer
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static Localizer instance = null;

        internal static Localizer Instance
        {
            get { return instance; }
            private set { instance = value; }
        }

        static Localizer()
        {
            Instance = new Localizer();
        }

        private Localizer()
        {
        }

        #region 菜单文本
        private static readonly Dictionary<string, string> english = new Dictionary<string, string>
        {
            { "VBAIndenter", "VBAIndenter" },
            { "IndentProcedure", "Indent Procedure" },
            { "IndentModule", "Indent Module" },
            { "IndentProject", "Indent Project" },
            { "ArrangeBlankLines", "Arrange Blank Lines" },
            { "CheckApiDeclaration", "Check API Declaration" },
            { "ConvertToPtrSafe", "Convert to PtrSafe" },
            { "ConvertToPtrSafeFix", "Convert to PtrSafe (fix original)" },
            { "APIViewer", "API Viewer" },
        };

        private static readonly Dictionary<string, string> chinese = new Dictionary<string, string>
        {
            { "VBAIndenter", "VBAIndenter" },
            { "IndentProcedure", "缩进当前过程" },
            { "IndentModule", "缩进当前模块" },
            { "IndentProject", "缩进整个工程" },
            { "ArrangeBlankLines", "整理空行" },
            { "CheckApiDeclaration", "检查API声明" },
            { "ConvertToPtrSafe", "转换为PtrSafe" },
            { "ConvertToPtrSafeFix", "转换为PtrSafe（修正原语句）" },
            { "APIViewer", "API浏览器" },
        };
        #endregion

        public string GetText(string key, string fallback)
        {
            var table = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? chinese : english;
            string text;
            if (key != null && table.TryGetValue(key, out text))
            {
                return text;
            }
            return fallback;
        }
    }
}
