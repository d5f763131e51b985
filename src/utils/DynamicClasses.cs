/*
 * Builds a new public class at run time from a list of property types and names. Each property is
 * backed by a private field of the same name, with a plain get and set. DynamicCreateClass defines
 * a fresh in-memory, run-only assembly on every call and hands each entry to PropertyString before
 * baking the type. Calling it twice with one class name therefore gives two distinct types.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Reflection;

namespace ObjServer.code.utils
{
    public class DynamicClasses
    {
        /// <param name="className">类名称,需要动态创建的类</param>
        /// <param name="propertyList">属性列表，属性元素（object数组）的第一个元素属性类型，第二个元素属性名称</param>
        public static Type DynamicCreateClass(string className,List<object[]> propertyList)
        {
            AssemblyName assemblyName = new AssemblyName("DynamicAssemblyExample");
            AssemblyBuilder assemblyBuilder = AssemblyBuilder.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
            ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule(assemblyName.Name);
            TypeBuilder typeBuilder = moduleBuilder.DefineType(className, TypeAttributes.Public);

            // Each entry must hold a Type at index 0 and a string at index 1; any other shape
            // fails the casts.
            for (int i = 0; i < propertyList.Count; i++)
            {
                PropertyString(typeBuilder, (Type)propertyList[i][0], (string)propertyList[i][1]);
            }

            return typeBuilder.CreateType();
        }

        private static void PropertyString(TypeBuilder tb, Type propertyType, string propertyName)
        {
            FieldBuilder fieldBuilder = tb.DefineField(propertyName, propertyType, FieldAttributes.Private);
            PropertyBuilder propertyBuilder = tb.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);

            // FamANDAssem combined with Family forms FamORAssem, so the accessors are protected
            // internal rather than public. Reflection lookups that use only public binding flags
            // will not see them.
            MethodAttributes getSetAttr = MethodAttributes.FamANDAssem |
                                          MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.SpecialName;

            MethodBuilder getMethodBuilder = tb.DefineMethod("get_" + propertyName, getSetAttr, propertyType, Type.EmptyTypes);
            ILGenerator getIL = getMethodBuilder.GetILGenerator();
            // The getter IL loads this, reads the backing field and returns it.
            getIL.Emit(OpCodes.Ldarg_0);
            getIL.Emit(OpCodes.Ldfld, fieldBuilder);
            getIL.Emit(OpCodes.Ret);

            MethodBuilder setMethodBuilder = tb.DefineMethod("set_" + propertyName, getSetAttr, null, new Type[] { propertyType });
            ILGenerator setIL = setMethodBuilder.GetILGenerator();
            // The setter IL loads this and the value argument, then stores the value into the
            // backing field.
            setIL.Emit(OpCodes.Ldarg_0);
            setIL.Emit(OpCodes.Ldarg_1);
            setIL.Emit(OpCodes.Stfld, fieldBuilder);
            setIL.Emit(OpCodes.Ret);

            propertyBuilder.SetGetMethod(getMethodBuilder);
            propertyBuilder.SetSetMethod(setMethodBuilder);
        }
    }
}
