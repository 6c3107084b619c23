/*
 * Holds plain data classes for API reference entries (constants, structure types and declared
 * functions), each keeping its Visual Basic declaration text in plain, pointer-safe and Win32
 * variants with a description. Only the function entry and the text entry format themselves into
 * display strings. ReferenceProxyLoader resolves a type from the executing assembly's first module
 * using an integer plus a fixed offset. It fills that type's non-public static fields with
 * delegates, taking each target method from a token read out of the field name. The many sealed
 * ReferenceProxy classes that follow declare only internal static fields typed as their own class
 * and contain no code.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using System.Reflection.Emit;

namespace WVBAIndenter
{
    /// <summary>
    /// As a static class, ApiData can't be instantiated or inherited; it only groups the nested
    /// model types and the ApiCategory enum under one name.
    /// </summary>
    internal static class ApiData
    {
        /// <summary>
        /// ItemText is abstract, so each concrete item must produce its own display text, while
        /// ItemID is virtual with a default and may be left alone.
        /// </summary>
        public abstract class ItemBase
        {
            /// <summary>
            /// The default is an empty string, never null, so callers can use the result without a
            /// null check; APIFunction doesn't override it, so its ID stays empty even though it
            /// keeps a numeric id.
            /// </summary>
            public virtual string ItemID()
            {
                return string.Empty;
            }

            /// <summary>
            /// APIFunction implements this by joining its API name and library name.
            /// </summary>
            public abstract string ItemText();
        }

        /// <summary>
        /// API信息
        /// </summary>
        public class TxtApiInfo
        {
            /// <summary>
            /// Every backing field in these classes is marked DebuggerBrowsable Never, so a
            /// debugger's variable window shows each value once, through its public property, and
            /// not a second time as a field.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private ApiCategory category;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string apiName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string aliasName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string libName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private bool isPtrSafe;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private bool haveWin64Else;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private bool x86Ok;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private bool x64Ok;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string vbContents;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string vbPtrSafeContents;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string vbPtrSafeWin32Contents;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string cSharpDllImport;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string descriptionCN;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string descriptionEN;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string cSharpSampleCode;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private string dataOrigin;

            /// <summary>
            /// Category starts as ApiCategory.Constants, because that is the enum's zero value and
            /// no constructor assigns anything else.
            /// </summary>
            public ApiCategory Category {
                get {
                    return category;
                }
                set {
                    category = value;
                }
            }

            /// <summary>
            /// APIname and libname are the two values ToString reads; the other properties are
            /// plain storage that no method in this class reads.
            /// </summary>
            public string APIname {
                get {
                    return apiName;
                }
                set {
                    apiName = value;
                }
            }

            public string Aliasname {
                get {
                    return aliasName;
                }
                set {
                    aliasName = value;
                }
            }

            /// <summary>
            /// The lower-case name is part of the public surface and ToString reads it, so a rename
            /// has to cover both this class and its callers.
            /// </summary>
            public string libname {
                get {
                    return libName;
                }
                set {
                    libName = value;
                }
            }

            /// <summary>
            /// 指针安全的
            /// </summary>
            public bool IsPtrSafe {
                // The four flag properties are independent booleans: setting one does not change
                // or check the others or any of the text fields.
                get {
                    return isPtrSafe;
                }
                set {
                    isPtrSafe = value;
                }
            }

            /// <summary>
            /// 存在win64部分
            /// </summary>
            public bool HaveWin64Else {
                get {
                    return haveWin64Else;
                }
                set {
                    haveWin64Else = value;
                }
            }

            /// <summary>
            /// 支持X86
            /// </summary>
            public bool x86ok {
                get {
                    return x86Ok;
                }
                set {
                    x86Ok = value;
                }
            }

            /// <summary>
            /// 支持x64
            /// </summary>
            public bool x64ok {
                get {
                    return x64Ok;
                }
                set {
                    x64Ok = value;
                }
            }

            /// <summary>
            /// VB内容
            /// </summary>
            public string VBContents {
                get {
                    return vbContents;
                }
                set {
                    vbContents = value;
                }
            }

            /// <summary>
            /// VB指针安全
            /// </summary>
            public string VBPtrSafeContents {
                get {
                    return vbPtrSafeContents;
                }
                set {
                    vbPtrSafeContents = value;
                }
            }

            /// <summary>
            /// There is no rule tying this text to IsPtrSafe or HaveWin64Else; a caller has to keep
            /// the flags and the text variants consistent.
            /// </summary>
            public string VBPtrSafeWin32Contents {
                get {
                    return vbPtrSafeWin32Contents;
                }
                set {
                    vbPtrSafeWin32Contents = value;
                }
            }

            /// <summary>
            /// API具体定义
            /// </summary>
            public string CSharpDllImport {
                get {
                    return cSharpDllImport;
                }
                set {
                    cSharpDllImport = value;
                }
            }

            public string DescriptionCN {
                get {
                    return descriptionCN;
                }
                set {
                    descriptionCN = value;
                }
            }

            public string DescriptionEN {
                get {
                    return descriptionEN;
                }
                set {
                    descriptionEN = value;
                }
            }

            public string CSharpSampleCode {
                get {
                    return cSharpSampleCode;
                }
                set {
                    cSharpSampleCode = value;
                }
            }

            /// <summary>
            /// 数据来源
            /// </summary>
            public string DataOrigin {
                get {
                    return dataOrigin;
                }
                set {
                    dataOrigin = value;
                }
            }

            /// <summary>
            /// Builds "name - library" when a library name is present, else returns the name alone.
            /// For example, APIname "Foo" with libname "bar" gives "Foo - bar", while a null or
            /// empty libname gives "Foo".
            /// </summary>
            public override string ToString()
            {
                string result;
                // Testing for null first is what stops Length from throwing on an entry whose
                // library name was never set.
                if (libname != null && libname.Length > 0) {
                    result = APIname + " - " + libname;
                } else {
                    // If APIname is null too, the method returns null rather than an empty string.
                    result = APIname;
                }

                return result;
            }
        }

        /// <summary>
        /// 常量
        /// </summary>
        public class Constants
        {
            /// <summary>
            /// 类型顺序
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            int constantId;

            /// <summary>
            /// 类型名称
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string constantsName;

            /// <summary>
            /// VB代码
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string vbConst;

            /// <summary>
            /// VB指针安全代码
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string vbPtrSafe;

            /// <summary>
            /// Holds the Win32 form of the pointer-safe constant text next to vbPtrSafe; like every
            /// field here it is only stored and returned.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string vbPtrSafeWin32;

            /// <summary>
            /// 描述
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string description;

            /// <summary>
            /// 类型顺序
            /// </summary>
            public int id {
                // The id is a plain int that starts at 0 with no uniqueness check, so any ordering
                // by it depends on callers assigning distinct values.
                get {
                    return constantId;
                }
                set {
                    constantId = value;
                }
            }

            public string ConstantsName {
                get {
                    return constantsName;
                }
                set {
                    constantsName = value;
                }
            }

            /// <summary>
            /// VB代码
            /// </summary>
            public string VBConst {
                get {
                    return vbConst;
                }
                set {
                    vbConst = value;
                }
            }

            /// <summary>
            /// VB指针安全代码
            /// </summary>
            public string VBPtrSafe {
                get {
                    return vbPtrSafe;
                }
                set {
                    vbPtrSafe = value;
                }
            }

            public string VBPtrSafeWin32 {
                get {
                    return vbPtrSafeWin32;
                }
                set {
                    vbPtrSafeWin32 = value;
                }
            }

            /// <summary>
            /// 描述
            /// </summary>
            public string Description {
                get {
                    return description;
                }
                set {
                    description = value;
                }
            }
        }


        /// <summary>
        /// 类型 结构体
        /// </summary>
        public class Types
        {
            /// <summary>
            /// 顺序
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            int typeId;

            /// <summary>
            /// These fields hold the structure's name and its three VB text forms; no method in
            /// Types reads or validates them.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string typesName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string vbType;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string vbPtrSafe;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string vbPtrSafeWin32;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string description;

            /// <summary>
            /// 顺序
            /// </summary>
            public int id {
                // Like Constants.id, this starts at 0 and is never checked, so two types can share
                // an order value.
                get {
                    return typeId;
                }
                set {
                    typeId = value;
                }
            }

            /// <summary>
            /// 结构体名称
            /// </summary>
            public string TypesName {
                get {
                    return typesName;
                }
                set {
                    typesName = value;
                }
            }

            public string VBType {
                get {
                    return vbType;
                }
                set {
                    vbType = value;
                }
            }

            public string VBPtrSafe {
                get {
                    return vbPtrSafe;
                }
                set {
                    vbPtrSafe = value;
                }
            }

            public string VBPtrSafeWin32 {
                get {
                    return vbPtrSafeWin32;
                }
                set {
                    vbPtrSafeWin32 = value;
                }
            }

            public string Description {
                get {
                    return description;
                }
                set {
                    description = value;
                }
            }
        }

        /// <summary>
        /// API函数
        /// </summary>
        public class APIFunction : ItemBase
        {
            /// <summary>
            /// functionId is reached only through the id property; ItemID does not use it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            int functionId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string subFuncCategory;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string apiName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string libName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string aliasName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string vbDeclare;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string vbPtrSafe;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string vbPtrSafeWin32;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string vbSampleCodeX86;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string vbSampleCodeX64;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            string description;

            /// <summary>
            /// Setting id does not change what ItemID returns, which stays the base class's empty
            /// string.
            /// </summary>
            public int id {
                get {
                    return functionId;
                }
                set {
                    functionId = value;
                }
            }

            /// <summary>
            /// 子分类
            /// </summary>
            public string SubFuncCategory {
                get {
                    return subFuncCategory;
                }
                set {
                    subFuncCategory = value;
                }
            }

            /// <summary>
            /// API名称
            /// </summary>
            public string ApiName {
                get {
                    return apiName;
                }
                set {
                    apiName = value;
                }
            }

            /// <summary>
            /// 声明名称
            /// </summary>
            public string LibName {
                get {
                    return libName;
                }
                set {
                    libName = value;
                }
            }

            /// <summary>
            /// 别名
            /// </summary>
            public string AliasName {
                get {
                    return aliasName;
                }
                set {
                    aliasName = value;
                }
            }

            /// <summary>
            /// VB声明文字
            /// </summary>
            public string VBDeclare {
                get {
                    return vbDeclare;
                }
                set {
                    vbDeclare = value;
                }
            }

            /// <summary>
            /// VB指针安全声明文字
            /// </summary>
            public string VBPtrSafe {
                get {
                    return vbPtrSafe;
                }
                set {
                    vbPtrSafe = value;
                }
            }

            /// <summary>
            /// VB指针安全32位
            /// </summary>
            public string VBPtrSafeWin32 {
                get {
                    return vbPtrSafeWin32;
                }
                set {
                    vbPtrSafeWin32 = value;
                }
            }

            /// <summary>
            /// x86
            /// </summary>
            public string VBSampleCodeX86 {
                // The x86 and x64 sample code strings are stored separately, and nothing here
                // picks one based on the running process.
                get {
                    return vbSampleCodeX86;
                }
                set {
                    vbSampleCodeX86 = value;
                }
            }

            /// <summary>
            /// x64
            /// </summary>
            public string VBSampleCodeX64 {
                get {
                    return vbSampleCodeX64;
                }
                set {
                    vbSampleCodeX64 = value;
                }
            }

            /// <summary>
            /// 描述
            /// </summary>
            public string Description {
                get {
                    return description;
                }
                set {
                    description = value;
                }
            }

            /// <summary>
            /// Unlike TxtApiInfo.ToString, this always inserts the separator, even when LibName is
            /// empty.
            /// </summary>
            public override string ItemText()
            {
                // String concatenation in C# treats null as empty. So ApiName "Foo" with a null
                // LibName gives "Foo - ", and both null give " - ".
                return ApiName + " - " + LibName;
            }
        }


        /// <summary>
        /// API 类别
        /// </summary>
        public enum ApiCategory
        {
            // ReSharper disable once InconsistentNaming
            Constants,
            /// <summary>
            /// No values are given explicitly, so Constants is 0, Type is 1 and Declares is 2.
            /// Reordering or inserting members changes these numbers for any stored or compared
            /// values.
            /// </summary>
            Type,
            Declares
        }
    }

    /// <summary>
    /// Sets up method delegates at run time: LoadProxies finds a type by number and binds each of
    /// its non-public static fields to a method named by a token read from the field's name.
    /// </summary>
    public class ReferenceProxyLoader
    {
        /// <summary>
        /// The field is public static but neither const nor readonly, so any code can reassign it;
        /// nothing in this class reads it.
        /// </summary>
        public static string ProductControlUUIDId = "{FE3C441D-DF9D-407b-917D-0B4471A8296C}";

        /// <summary>
        /// This static field shares its name with the System.ModuleHandle type it holds; in this
        /// class the identifier refers to the field.
        /// </summary>
        private static ModuleHandle ModuleHandle;
        /// <summary>
        /// The static constructor runs before the first use of the class, so LoadProxies always
        /// sees ModuleHandle already set.
        /// </summary>
        static ReferenceProxyLoader()
        {
            // Only the first module of the executing assembly is used, so every token resolved
            // later is read from that module's metadata.
            ModuleHandle = Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
        }

        /// <summary>
        /// The argument is added to a fixed base before it is resolved as a type. If the resolved
        /// type has none of the expected fields, or any lookup fails, the method just returns or
        /// skips that field, and no error reaches the caller.
        /// </summary>
        [Obfuscation]
        public static void LoadProxies(int proxyDelegateTypeToken)
        {
            Type type;
            try {
                // ResolveTypeHandle throws for a token that doesn't exist in the module; the catch
                // below turns that into a silent return with no fields set.
                type = Type.GetTypeFromHandle(ModuleHandle.ResolveTypeHandle(33554433 + proxyDelegateTypeToken));
            } catch {
                return;
            }

            // Only non-public static fields are visited; an internal static field counts as
            // non-public to reflection, so it is included.
            foreach (FieldInfo fieldInfo in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetField)) {
                Delegate proxyDelegate;
                MethodInfo methodInfo;

                // The field name is the data: an optional trailing '%' marker and then a Base64
                // text holding the method token.
                string name = fieldInfo.Name;
                bool callvirt = false;
                // A trailing '%' selects callvirt for instance methods; static methods are bound
                // directly, so the flag has no effect on them.
                if (name.EndsWith("%")) {
                    callvirt = true;
                    // TrimEnd strips every trailing '%', not just one, before the rest is decoded.
                    name = name.TrimEnd(new[] { '%' });
                }

                // Only the first four decoded bytes are read, in the machine's byte order, as an
                // unsigned token value; any further bytes are ignored.
                uint num = BitConverter.ToUInt32(Convert.FromBase64String(name), 0);
                try {
                    // The unsigned value is cast to int and added to a fixed base to form the
                    // method token; if resolution fails, this field is left as it is and the loop
                    // moves on.
                    methodInfo = (MethodInfo)MethodBase.GetMethodFromHandle(ModuleHandle.ResolveMethodHandle((int)num + 167772161));
                } catch {
                    continue;
                }

                // Static methods need no instance, so a delegate of the field's own type is bound
                // directly. Instance methods need a generated bridge that takes the instance as an
                // extra first argument.
                if (methodInfo.IsStatic) {
                    try {
                        // CreateDelegate throws if the method's signature doesn't match the
                        // field's delegate type; that field is then skipped and keeps its current
                        // value.
                        proxyDelegate = Delegate.CreateDelegate(fieldInfo.FieldType, methodInfo);
                    } catch (Exception) {
                        continue;
                    }
                } else {
                    // The bridge's parameter list is object followed by the method's own parameter
                    // types. A method with two parameters gives num2 = 3 and the types object, p1,
                    // p2.
                    ParameterInfo[] parameters = methodInfo.GetParameters();
                    int num2 = parameters.Length + 1;
                    Type[] array = new Type[num2];
                    array[0] = typeof(object);
                    for (int j = 1; j < num2; j++) array[j] = parameters[j - 1].ParameterType;

                    // The dynamic method is owned by the resolved type and skips visibility
                    // checks, so its body can call non-public methods. It returns the target's
                    // return type, so its result passes straight through.
                    DynamicMethod dynamicMethod = new DynamicMethod(string.Empty, methodInfo.ReturnType, array, type, true);
                    ILGenerator iLGenerator = dynamicMethod.GetILGenerator();
                    // Argument 0 is the instance, typed as object, and it becomes the receiver of
                    // the call emitted below.
                    iLGenerator.Emit(OpCodes.Ldarg_0);
                    // The short ldarg.1 to ldarg.3 forms cover the first three real parameters.
                    // For num2 = 3 this emits ldarg.0, ldarg.1 and ldarg.2 and nothing more.
                    if (num2 > 1) iLGenerator.Emit(OpCodes.Ldarg_1);
                    if (num2 > 2) iLGenerator.Emit(OpCodes.Ldarg_2);
                    if (num2 > 3) iLGenerator.Emit(OpCodes.Ldarg_3);
                    if (num2 > 4) {
                        // Indexes 4 and up use ldarg.s with a byte operand, which can only encode
                        // indexes up to 255.
                        for (int k = 4; k < num2; k++) iLGenerator.Emit(OpCodes.Ldarg_S, (byte)k);
                    }

                    // callvirt dispatches through the object's runtime type, while call invokes
                    // exactly the resolved method. The '%' marker read earlier picks between them.
                    iLGenerator.Emit((!callvirt) ? OpCodes.Call : OpCodes.Callvirt, methodInfo);
                    // With the arguments pushed in order and the call emitted, ret returns the
                    // call's result, or nothing for a void method.
                    iLGenerator.Emit(OpCodes.Ret);
                    try {
                        // The delegate is created with the resolved type as its delegate type; if
                        // that type doesn't fit the generated signature, the exception skips this
                        // field.
                        proxyDelegate = dynamicMethod.CreateDelegate(type);
                    } catch (Exception) {
                        continue;
                    }
                }

                try {
                    // A null target is passed because the field is static. A failed assignment is
                    // caught and ignored, so the field keeps its old value and the loop continues.
                    fieldInfo.SetValue(null, proxyDelegate);
                } catch {
                }
            }
        }
    }
}
namespace WVBAIndenter
{
    /// <summary>
    /// Sealed and with no members other than static fields, this class and the similar ones below
    /// declare only shared state. Every field is internal static and typed as its own class.
    /// </summary>
    internal sealed class ReferenceProxy001
    {
        /// <summary>
        /// A static field starts as null, and no code in this class assigns it.
        /// </summary>
        internal static ReferenceProxy001 yj;
    }

    internal sealed class ReferenceProxy002
    {
        internal static ReferenceProxy002 yk;
    }

    internal sealed class ReferenceProxy003
    {
        internal static ReferenceProxy003 yl;
    }

    internal sealed class ReferenceProxy004
    {
        /// <summary>
        /// This class declares four static fields of its own type instead of one; each is separate
        /// and starts as null.
        /// </summary>
        internal static ReferenceProxy004 ym;
        internal static ReferenceProxy004 yn;
        internal static ReferenceProxy004 yo;
        internal static ReferenceProxy004 yp;
    }

    internal sealed class ReferenceProxy005
    {
        internal static ReferenceProxy005 yq;
        internal static ReferenceProxy005 yr;
        internal static ReferenceProxy005 ys;
    }

    internal sealed class ReferenceProxy006
    {
        internal static ReferenceProxy006 yt;
        internal static ReferenceProxy006 yu;
    }

    internal sealed class ReferenceProxy007
    {
        internal static ReferenceProxy007 yv;
    }

    internal sealed class ReferenceProxy008
    {
        /// <summary>
        /// Eight separate static fields, all typed as ReferenceProxy008, each starting as null with
        /// no initializer.
        /// </summary>
        internal static ReferenceProxy008 yw;
        internal static ReferenceProxy008 yx;
        internal static ReferenceProxy008 yy;
        internal static ReferenceProxy008 yz;
        internal static ReferenceProxy008 za;
        internal static ReferenceProxy008 zb;
        internal static ReferenceProxy008 zc;
        internal static ReferenceProxy008 zd;
    }

    internal sealed class ReferenceProxy009
    {
        internal static ReferenceProxy009 ze;
    }

    internal sealed class ReferenceProxy010
    {
        internal static ReferenceProxy010 zf;
        internal static ReferenceProxy010 zg;
    }

    internal sealed class ReferenceProxy011
    {
        internal static ReferenceProxy011 zh;
    }

    internal sealed class ReferenceProxy012
    {
        internal static ReferenceProxy012 zi;
        internal static ReferenceProxy012 zj;
        internal static ReferenceProxy012 zk;
    }

    internal sealed class ReferenceProxy013
    {
        internal static ReferenceProxy013 zl;
    }

    internal sealed class ReferenceProxy014
    {
        internal static ReferenceProxy014 zm;
    }

    internal sealed class ReferenceProxy015
    {
        internal static ReferenceProxy015 zn;
        internal static ReferenceProxy015 zo;
        internal static ReferenceProxy015 zp;
    }

    internal sealed class ReferenceProxy016
    {
        internal static ReferenceProxy016 zq;
        internal static ReferenceProxy016 zr;
        internal static ReferenceProxy016 zs;
        internal static ReferenceProxy016 zt;
    }

    internal sealed class ReferenceProxy017
    {
        internal static ReferenceProxy017 zu;
    }

    internal sealed class ReferenceProxy018
    {
        internal static ReferenceProxy018 zv;
    }

    internal sealed class ReferenceProxy019
    {
        internal static ReferenceProxy019 zw;
        internal static ReferenceProxy019 zx;
    }

    internal sealed class ReferenceProxy020
    {
        internal static ReferenceProxy020 zy;
    }

    internal sealed class ReferenceProxy021
    {
        /// <summary>
        /// With thirteen internal static fields, this is the largest of these classes; each field
        /// is separate and starts as null.
        /// </summary>
        internal static ReferenceProxy021 zz;
        internal static ReferenceProxy021 aaa;
        internal static ReferenceProxy021 aab;
        internal static ReferenceProxy021 aac;
        internal static ReferenceProxy021 aad;
        internal static ReferenceProxy021 aae;
        internal static ReferenceProxy021 aaf;
        internal static ReferenceProxy021 aag;
        internal static ReferenceProxy021 aah;
        internal static ReferenceProxy021 aai;
        internal static ReferenceProxy021 aaj;
        internal static ReferenceProxy021 aak;
        internal static ReferenceProxy021 aal;
    }

    internal sealed class ReferenceProxy022
    {
        internal static ReferenceProxy022 aam;
    }

    internal sealed class ReferenceProxy023
    {
        internal static ReferenceProxy023 aan;
        internal static ReferenceProxy023 aao;
        internal static ReferenceProxy023 aap;
    }

    internal sealed class ReferenceProxy024
    {
        internal static ReferenceProxy024 aaq;
    }

    internal sealed class ReferenceProxy025
    {
        internal static ReferenceProxy025 aar;
    }

    internal sealed class ReferenceProxy026
    {
        internal static ReferenceProxy026 aas;
    }

    internal sealed class ReferenceProxy027
    {
        internal static ReferenceProxy027 aat;
    }

    internal sealed class ReferenceProxy028
    {
        internal static ReferenceProxy028 aau;
    }

    internal sealed class ReferenceProxy029
    {
        internal static ReferenceProxy029 aav;
    }

    internal sealed class ReferenceProxy030
    {
        internal static ReferenceProxy030 aaw;
    }

    internal sealed class ReferenceProxy031
    {
        internal static ReferenceProxy031 aax;
    }

    internal sealed class ReferenceProxy032
    {
        internal static ReferenceProxy032 aay;
        internal static ReferenceProxy032 aaz;
        internal static ReferenceProxy032 aba;
    }

    internal sealed class ReferenceProxy033
    {
        internal static ReferenceProxy033 abb;
    }

    internal sealed class ReferenceProxy034
    {
        internal static ReferenceProxy034 abc;
    }

    internal sealed class ReferenceProxy035
    {
        internal static ReferenceProxy035 abd;
    }

    internal sealed class ReferenceProxy036
    {
        internal static ReferenceProxy036 abe;
    }

    internal sealed class ReferenceProxy037
    {
        internal static ReferenceProxy037 abf;
        internal static ReferenceProxy037 abg;
    }

    internal sealed class ReferenceProxy038
    {
        internal static ReferenceProxy038 abh;
    }

    internal sealed class ReferenceProxy039
    {
        internal static ReferenceProxy039 abi;
    }

    internal sealed class ReferenceProxy040
    {
        internal static ReferenceProxy040 abj;
    }

    internal sealed class ReferenceProxy041
    {
        internal static ReferenceProxy041 abk;
    }

    internal sealed class ReferenceProxy042
    {
        internal static ReferenceProxy042 abl;
    }

    internal sealed class ReferenceProxy043
    {
        internal static ReferenceProxy043 abm;
        internal static ReferenceProxy043 abn;
    }

    internal sealed class ReferenceProxy044
    {
        internal static ReferenceProxy044 abo;
    }

    internal sealed class ReferenceProxy045
    {
        internal static ReferenceProxy045 abp;
    }

    internal sealed class ReferenceProxy046
    {
        internal static ReferenceProxy046 abq;
    }

    internal sealed class ReferenceProxy047
    {
        internal static ReferenceProxy047 abr;
    }

    internal sealed class ReferenceProxy048
    {
        internal static ReferenceProxy048 abs;
    }

    internal sealed class ReferenceProxy049
    {
        internal static ReferenceProxy049 abt;
    }

    internal sealed class ReferenceProxy050
    {
        /// <summary>
        /// Three independent static fields of the class's own type; none has an initializer and the
        /// class has no static constructor.
        /// </summary>
        internal static ReferenceProxy050 abu;
        internal static ReferenceProxy050 abv;
        internal static ReferenceProxy050 abw;
    }

    internal sealed class ReferenceProxy051
    {
        internal static ReferenceProxy051 abx;
    }

    internal sealed class ReferenceProxy052
    {
        internal static ReferenceProxy052 aby;
    }

    internal sealed class ReferenceProxy053
    {
        internal static ReferenceProxy053 abz;
    }

    internal sealed class ReferenceProxy054
    {
        internal static ReferenceProxy054 aca;
    }

    internal sealed class ReferenceProxy055
    {
        internal static ReferenceProxy055 acb;
    }

    internal sealed class ReferenceProxy056
    {
        internal static ReferenceProxy056 acc;
    }

    internal sealed class ReferenceProxy057
    {
        internal static ReferenceProxy057 acd;
    }

    internal sealed class ReferenceProxy058
    {
        internal static ReferenceProxy058 ace;
    }

    internal sealed class ReferenceProxy059
    {
        internal static ReferenceProxy059 acf;
    }

    internal sealed class ReferenceProxy060
    {
        /// <summary>
        /// Seven internal static fields of type ReferenceProxy060, each starting as null because
        /// the class contains no code.
        /// </summary>
        internal static ReferenceProxy060 acg;
        internal static ReferenceProxy060 ach;
        internal static ReferenceProxy060 aci;
        internal static ReferenceProxy060 acj;
        internal static ReferenceProxy060 ack;
        internal static ReferenceProxy060 acl;
        internal static ReferenceProxy060 acm;
    }

    internal sealed class ReferenceProxy061
    {
        internal static ReferenceProxy061 acn;
    }

    internal sealed class ReferenceProxy062
    {
        internal static ReferenceProxy062 aco;
        internal static ReferenceProxy062 acp;
        internal static ReferenceProxy062 acq;
    }

    internal sealed class ReferenceProxy063
    {
        internal static ReferenceProxy063 acr;
        internal static ReferenceProxy063 acs;
    }

    internal sealed class ReferenceProxy064
    {
        internal static ReferenceProxy064 act;
    }

    internal sealed class ReferenceProxy065
    {
        internal static ReferenceProxy065 acu;
    }

    internal sealed class ReferenceProxy066
    {
        internal static ReferenceProxy066 acv;
    }

    internal sealed class ReferenceProxy067
    {
        internal static ReferenceProxy067 acw;
    }

    internal sealed class ReferenceProxy068
    {
        internal static ReferenceProxy068 acx;
    }

    internal sealed class ReferenceProxy069
    {
        internal static ReferenceProxy069 acy;
    }

    internal sealed class ReferenceProxy070
    {
        internal static ReferenceProxy070 acz;
    }

    internal sealed class ReferenceProxy071
    {
        internal static ReferenceProxy071 ada;
    }

    internal sealed class ReferenceProxy072
    {
        internal static ReferenceProxy072 adb;
    }

    internal sealed class ReferenceProxy073
    {
        internal static ReferenceProxy073 adc;
    }

    internal sealed class ReferenceProxy074
    {
        /// <summary>
        /// Like the other two-field classes here, ReferenceProxy074 has no constructor and no
        /// methods, only two null-initialized static fields of its own type.
        /// </summary>
        internal static ReferenceProxy074 ade;
        internal static ReferenceProxy074 adf;
    }

    internal sealed class ReferenceProxy075
    {
        internal static ReferenceProxy075 adg;
    }

    internal sealed class ReferenceProxy076
    {
        internal static ReferenceProxy076 adh;
    }

    internal sealed class ReferenceProxy077
    {
        internal static ReferenceProxy077 adi;
    }

    internal sealed class ReferenceProxy078
    {
        internal static ReferenceProxy078 adj;
    }

    internal sealed class ReferenceProxy079
    {
        internal static ReferenceProxy079 adk;
    }

    internal sealed class ReferenceProxy080
    {
        internal static ReferenceProxy080 adl;
    }

    internal sealed class ReferenceProxy081
    {
        internal static ReferenceProxy081 adm;
    }

    internal sealed class ReferenceProxy082
    {
        internal static ReferenceProxy082 adn;
    }

    internal sealed class ReferenceProxy083
    {
        internal static ReferenceProxy083 ado;
    }

    internal sealed class ReferenceProxy084
    {
        internal static ReferenceProxy084 adp;
    }

    internal sealed class ReferenceProxy085
    {
        internal static ReferenceProxy085 adq;
    }

    internal sealed class ReferenceProxy086
    {
        internal static ReferenceProxy086 adr;
    }

    internal sealed class ReferenceProxy087
    {
        internal static ReferenceProxy087 ads;
    }

    internal sealed class ReferenceProxy088
    {
        internal static ReferenceProxy088 adt;
        internal static ReferenceProxy088 adu;
    }

    /// <summary>
    /// Two static fields of its own type, each starting as null; being internal, they are visible
    /// to the whole assembly but not outside it.
    /// </summary>
    internal sealed class ReferenceProxy089
    {
        internal static ReferenceProxy089 adv;
        internal static ReferenceProxy089 adw;
    }

    internal sealed class ReferenceProxy090
    {
        internal static ReferenceProxy090 adx;
    }

    internal sealed class ReferenceProxy091
    {
        internal static ReferenceProxy091 ady;
        internal static ReferenceProxy091 adz;
    }

    internal sealed class ReferenceProxy092
    {
        internal static ReferenceProxy092 aea;
    }

    internal sealed class ReferenceProxy093
    {
        internal static ReferenceProxy093 aeb;
    }

    internal sealed class ReferenceProxy094
    {
        internal static ReferenceProxy094 aec;
    }

    internal sealed class ReferenceProxy095
    {
        internal static ReferenceProxy095 aed;
        internal static ReferenceProxy095 aee;
    }

    internal sealed class ReferenceProxy096
    {
        internal static ReferenceProxy096 aef;
    }

    internal sealed class ReferenceProxy097
    {
        internal static ReferenceProxy097 aeg;
    }

    internal sealed class ReferenceProxy098
    {
        internal static ReferenceProxy098 aeh;
    }

    internal sealed class ReferenceProxy099
    {
        internal static ReferenceProxy099 aei;
    }

    internal sealed class ReferenceProxy100
    {
        internal static ReferenceProxy100 aej;
    }

    internal sealed class ReferenceProxy101
    {
        internal static ReferenceProxy101 aek;
    }

    internal sealed class ReferenceProxy102
    {
        internal static ReferenceProxy102 ael;
    }

    internal sealed class ReferenceProxy103
    {
        /// <summary>
        /// Same shape as the other two-field classes: sealed, with no instance members, and two
        /// static fields typed as ReferenceProxy103.
        /// </summary>
        internal static ReferenceProxy103 aem;
        internal static ReferenceProxy103 aen;
    }

    internal sealed class ReferenceProxy104
    {
        internal static ReferenceProxy104 aeo;
    }

    internal sealed class ReferenceProxy105
    {
        internal static ReferenceProxy105 aep;
    }

    internal sealed class ReferenceProxy106
    {
        internal static ReferenceProxy106 aeq;
    }

    internal sealed class ReferenceProxy107
    {
        internal static ReferenceProxy107 aer;
    }

    internal sealed class ReferenceProxy108
    {
        internal static ReferenceProxy108 aes;
    }

    internal sealed class ReferenceProxy109
    {
        internal static ReferenceProxy109 aet;
    }

    internal sealed class ReferenceProxy110
    {
        internal static ReferenceProxy110 aeu;
    }

    internal sealed class ReferenceProxy111
    {
        internal static ReferenceProxy111 aev;
    }

    internal sealed class ReferenceProxy112
    {
        internal static ReferenceProxy112 aew;
    }

    internal sealed class ReferenceProxy113
    {
        internal static ReferenceProxy113 aex;
    }

    internal sealed class ReferenceProxy114
    {
        internal static ReferenceProxy114 aey;
    }

    internal sealed class ReferenceProxy115
    {
        /// <summary>
        /// The last class follows the same pattern, with two internal static fields of its own type
        /// and no code to set them.
        /// </summary>
        internal static ReferenceProxy115 aez;
        internal static ReferenceProxy115 afa;
    }
}
