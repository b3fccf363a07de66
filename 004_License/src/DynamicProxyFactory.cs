/*
 * Builds types at run time inside one in-memory dynamic assembly that is created once per factory
 * in the constructor. GetOrCreateType returns delegate types matching a return type and parameter
 * list, caching them by a signature string from BuildTypeKey so that DefineDelegateType runs only
 * on a cache miss. CreateDelegateInstance emits a new wrapper class on every call, stores the
 * given DynamicMethod and delegate Type in it, and returns an instance. All emitted types share
 * moduleBuilder, and the assembly has Run access, so it exists only in memory for the life of the
 * process.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;

internal sealed class DynamicProxyFactory
{
    /// <summary>
    /// Shared module in which every emitted type is defined; set once in the constructor and used
    /// by both type-building methods.
    /// </summary>
    private ModuleBuilder moduleBuilder;

    /// <summary>
    /// Maps signature strings from BuildTypeKey to delegate types already created, so a signature
    /// is defined at most once per factory.
    /// </summary>
    private Hashtable typeCache;

    /// <summary>
    /// First module of the dynamic assembly, assigned in the constructor.
    /// </summary>
    public Module ProxyModule;

    public DynamicProxyFactory()
    {
        typeCache = new Hashtable();
        // A fresh GUID string serves as both assembly and module name, so each factory gets its
        // own distinct assembly.
        string text = Guid.NewGuid().ToString();
        AssemblyName assemblyName = new AssemblyName(text);
        assemblyName.Version = new Version(1, 0, 0, 0);
        AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
        moduleBuilder = assemblyBuilder.DefineDynamicModule(text, emitSymbolInfo: false);
        // The assembly holds the module just defined, so element 0 is that module.
        Module[] array = moduleBuilder.Assembly.GetModules();
        ProxyModule = array[0];
    }

    /// <summary>
    /// The name is used only on a cache miss; a later call with the same signature but a different
    /// name gets the type created under the first name.
    /// </summary>
    internal Type GetOrCreateType(string name, Type returnType, Type[] parameterTypes)
    {
        string key = BuildTypeKey(returnType, parameterTypes);
        Type type = (Type)typeCache[key];
        if (type != null)
        {
            return type;
        }
        type = DefineDelegateType(name, returnType, parameterTypes);
        typeCache[key] = type;
        return type;
    }

    /// <summary>
    /// Nothing here is cached: each call defines and loads a new class in the module, named by a
    /// new GUID.
    /// </summary>
    internal object CreateDelegateInstance(DynamicMethod method, Type delegateType)
    {
        string typeName = Guid.NewGuid().ToString();
        TypeBuilder typeBuilder = moduleBuilder.DefineType(typeName, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.AutoClass, typeof(object));
        Type methodFieldType = typeof(DynamicMethod);
        Type typeFieldType = typeof(Type);
        // The two private field names are the first and second four characters of the GUID string,
        // which are hex digits before its first hyphen.
        FieldBuilder methodField = typeBuilder.DefineField(typeName.Substring(0, 4), methodFieldType, FieldAttributes.Private);
        FieldBuilder typeField = typeBuilder.DefineField(typeName.Substring(4, 4), typeFieldType, FieldAttributes.Private);

        // FamANDAssem plus Family combine to the value of Public (2 + 4 = 6), so
        // Activator.CreateInstance can reach this (DynamicMethod, Type) constructor.
        ConstructorBuilder constructorBuilder = typeBuilder.DefineConstructor(MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig, CallingConventions.Standard, new Type[2] { typeof(DynamicMethod), typeof(Type) });
        ConstructorInfo constructor = typeof(object).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[0], null);
        ILGenerator iLGenerator = constructorBuilder.GetILGenerator();
        // The emitted constructor first calls object's parameterless constructor, then stores
        // argument 1 in the method field and argument 2 in the type field.
        iLGenerator.Emit(OpCodes.Ldarg_0);
        iLGenerator.Emit(OpCodes.Call, constructor);
        iLGenerator.Emit(OpCodes.Ldarg_0);
        iLGenerator.Emit(OpCodes.Ldarg_1);
        iLGenerator.Emit(OpCodes.Stfld, methodField);
        iLGenerator.Emit(OpCodes.Ldarg_0);
        iLGenerator.Emit(OpCodes.Ldarg_2);
        iLGenerator.Emit(OpCodes.Stfld, typeField);
        iLGenerator.Emit(OpCodes.Ret);

        // Public method named after the DynamicMethod, taking one object and declared to return
        // Delegate.
        ILGenerator iLGenerator2 = typeBuilder.DefineMethod(method.Name, MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig, typeof(Delegate), new Type[1] { typeof(object) }).GetILGenerator();
        MethodInfo invokeMethod = typeof(DynamicMethod).GetMethod("Invoke", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[2]
        {
            typeof(Type),
            typeof(object)
        }, null);
        // The body loads the stored method as the call target, pushes the stored type and the
        // incoming argument, calls the Invoke overload found above and returns its result.
        iLGenerator2.Emit(OpCodes.Ldarg_0);
        iLGenerator2.Emit(OpCodes.Ldfld, methodField);
        iLGenerator2.Emit(OpCodes.Ldarg_0);
        iLGenerator2.Emit(OpCodes.Ldfld, typeField);
        iLGenerator2.Emit(OpCodes.Ldarg_1);
        iLGenerator2.Emit(OpCodes.Callvirt, invokeMethod);
        iLGenerator2.Emit(OpCodes.Ret);

        Type type = typeBuilder.CreateType();
        // The two arguments fill the emitted constructor's (DynamicMethod, Type) parameters in
        // that order.
        return Activator.CreateInstance(type, new object[2] { method, delegateType });
    }

    private Type DefineDelegateType(string name, Type returnType, Type[] parameterTypes)
    {
        // Defines a sealed public delegate type deriving from MulticastDelegate under the caller's
        // name.
        TypeBuilder typeBuilder = moduleBuilder.DefineType(name, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.AutoClass, typeof(MulticastDelegate));
        // CodeTypeMask equals MethodImplAttributes.Runtime (3), so the runtime supplies the bodies
        // of this (object, IntPtr) constructor and of Invoke, as delegate types require.
        typeBuilder.DefineConstructor(MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.RTSpecialName, CallingConventions.Standard, new Type[2]
        {
            typeof(object),
            typeof(IntPtr)
        }).SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
        // The attribute flags work out to public, virtual, hide-by-sig, and NewSlot, because
        // VtableLayoutMask has the same value as NewSlot.
        typeBuilder.DefineMethod("Invoke", MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.VtableLayoutMask, returnType, parameterTypes).SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
        return typeBuilder.CreateType();
    }

    /// <summary>
    /// The key concatenates full type names with no separator, for example int(string, bool) gives
    /// "System.Int32System.StringSystem.Boolean". An empty parameter array gives just the return
    /// type's name, which is what the loop would produce anyway.
    /// </summary>
    private static string BuildTypeKey(Type returnType, Type[] parameterTypes)
    {
        if (parameterTypes.Length == 0)
        {
            return returnType.FullName;
        }
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(returnType.FullName);
        for (int index = 0; index < parameterTypes.Length; index++)
        {
            Type type = parameterTypes[index];
            stringBuilder.Append(type.FullName);
        }
        return stringBuilder.ToString();
    }
}
