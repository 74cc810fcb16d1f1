using System;
using System.Collections.Generic;
using System.Reflection;

namespace Galroza.UI.Binding {

    /// <summary>
    /// This is a collection of utility functions used by the Binding System.
    /// </summary>
    public static class BindingUtils {

        /// <summary>
        /// Returns the translated type of a MemberInfo, where the resulting translation applies to fields, properties, and methods.
        /// e.g. UnderlyingGetType would return the return type of the method body for `void Method() : ...`,
        /// but it would return the parameter type for `void Method(T val) : ...`
        /// </summary>
        public static Type UnderlyingGetType(MemberInfo member) {
            // A field always counts as readable. A property counts only if it has a getter.
            FieldInfo fInfo = member as FieldInfo;
            if(fInfo != null) {
                return fInfo.FieldType;
            }

            PropertyInfo pInfo = member as PropertyInfo;
            if(pInfo != null && pInfo.CanRead) {
                return pInfo.PropertyType;
            }

            MethodInfo mInfo = member as MethodInfo;
            // Only parameterless, non-void methods count as getters. int Count() yields int, while
            // void Reset() yields null.
            if(mInfo != null && mInfo.GetParameters().Length == 0 && mInfo.ReturnType != typeof(void)) {
                return mInfo.ReturnType;
            }
            return null;
        }

        /// <summary>
        /// Returns the translated type of a MemberInfo, where the resulting translation applies to fields and properties only. Methods that
        /// accept single values are also supported.
        /// </summary>
        public static Type UnderlyingSetType(MemberInfo member) {
            FieldInfo fInfo = member as FieldInfo;
            // Readonly fields are excluded, since they cannot be assigned after construction.
            if(fInfo != null && fInfo.IsInitOnly == false) {
                return fInfo.FieldType;
            }

            PropertyInfo pInfo = member as PropertyInfo;
            if(pInfo != null && pInfo.CanWrite) {
                return pInfo.PropertyType;
            }

            MethodInfo mInfo = member as MethodInfo;
            // Only setter-shaped methods count: non-generic, one parameter, void return. void
            // SetScore(int s) yields int.
            if(mInfo != null && mInfo.ContainsGenericParameters == false &&
                mInfo.GetParameters().Length == 1 && mInfo.ReturnType == typeof(void)) {
                return mInfo.GetParameters()[0].ParameterType;
            }

            return null;
        }

        /// <summary>
        /// Searches a type for memberName, returning a MemberInfo for the members
        /// </summary>
        /// <param name="flags">The flags in which the object is expected to be tagged, defaulting to Instance, Public, and FlattenHierarchy.</param>
        public static MemberInfo GetMemberInfo(Type type, string memberName, BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy) {
            // Lookup order is field, then property, then method. A field hides a property of the
            // same name.
            FieldInfo fieldInfo = type.GetField(memberName, flags);
            if(fieldInfo != null) { return fieldInfo; }
            PropertyInfo propInfo = type.GetProperty(memberName, flags);
            if(propInfo != null) { return propInfo; }
            // When a method is overloaded, the first one GetMethods lists that a getter or a setter
            // can use is returned, and reflection does not guarantee that order.
            MethodInfo[] methodInfos = type.GetMethods(flags);
            foreach(var m in methodInfos) {
                if(m.Name == memberName && (UnderlyingGetType(m) != null || UnderlyingSetType(m) != null)) {
                    return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets all acceptable binding assessment targets held by an object
        /// </summary>
        public static List<MemberInfo> SettableMembers(Type type, BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy) {
            List<MemberInfo> memberInfos = new List<MemberInfo>();
            // GetMembers lists each overload separately. Resolving by name and checking Contains
            // keeps one entry per name.
            foreach(var m in type.GetMembers(flags)) {
                MemberInfo thisMember = GetMemberInfo(type, m.Name, flags);
                if(memberInfos.Contains(thisMember)) { continue; }
                Type underlyingType = UnderlyingSetType(thisMember);
                if(underlyingType == null) { continue; }
                memberInfos.Add(thisMember);
            }
            return memberInfos;
        }

        /// <summary>
        /// Gets all acceptable binding assessment targets held by an object
        /// </summary>
        public static List<MemberInfo> GettableBindableMembers(Type type, BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy) {
            List<MemberInfo> memberInfos = new List<MemberInfo>();
            foreach(var m in type.GetMembers(flags)) {
                MemberInfo thisMember = GetMemberInfo(type, m.Name, flags);
                Type thisType = UnderlyingGetType(thisMember);
                if(memberInfos.Contains(thisMember)) { continue; }
                if(thisType == null) { continue; }
                // Only members whose readable type is Bindable<T> or IDictionary<enum,
                // Bindable<T>> are kept.
                if(UnifiedBindableValueType(thisType) == null) { continue; }
                memberInfos.Add(thisMember);
            }
            return memberInfos;
        }

        public static string FormatMemberName(MemberInfo member) {
            if(member == null) {
                return string.Empty;
            }
            else if(member.Name.StartsWith("set_")) {
                // Property setter methods named set_X, which SettableMembers can return alongside
                // the property, display under the property name.
                return member.Name.Replace("set_", string.Empty);
            }
            else if(member is MethodInfo) {
                return member.Name + "()";
            }
            return member.Name;
        }

        /// <summary>
        /// Assigns a value to a member of any target.
        /// </summary>
        public static void SetMemberValue(MemberInfo member, object target, object value) {
            // A member matching none of the writable shapes is left unchanged, and no error is
            // raised.
            FieldInfo fInfo = member as FieldInfo;
            if(fInfo != null && fInfo.IsInitOnly == false) {
                fInfo.SetValue(target, value);
                return;
            }

            PropertyInfo pInfo = member as PropertyInfo;
            if(pInfo != null && pInfo.CanWrite) {
                pInfo.SetValue(target, value, null);
                return;
            }

            MethodInfo mInfo = member as MethodInfo;
            if(mInfo != null && mInfo.ContainsGenericParameters == false &&
                mInfo.GetParameters().Length == 1 && mInfo.ReturnType == typeof(void)) {
                mInfo.Invoke(target, new object[] { value });
                return;
            }
        }

        /// <summary>
        /// Gets the value of a memberInfo of a component
        /// </summary>
        public static object GetMemberValue(MemberInfo member, object target) {
            FieldInfo fInfo = member as FieldInfo;
            if(fInfo != null) {
                return fInfo.GetValue(target);
            }

            PropertyInfo pInfo = member as PropertyInfo;
            if(pInfo != null && pInfo.CanRead) {
                return pInfo.GetValue(target, null);
            }

            MethodInfo mInfo = member as MethodInfo;
            if(mInfo != null && mInfo.GetParameters().Length == 0 && mInfo.ReturnType != typeof(void)) {
                // The method is invoked on every read, so its side effects run each time.
                return mInfo.Invoke(target, new object[0]);
            }

            return null;
        }

        /// <summary>
        /// Examines a type for whether it is an IDictionary<Enum, Bindable<?>> type, returning non-null if so, with keyType set to
        /// the enum key type, and the return as the value type.
        /// </summary>
        public static Type GetBindableDictionaryValueType(Type memberType, out Type keyType) {
            keyType = null;
            if(memberType == null) { return null; }

            // loose typing for cross-compatibility, ID dictionary may be any IDictionary
            // GetInterfaces may have been enough, but if member type is itself a dictionary, it's no longer listed in the children interfaces
            List<Type> allTypes = new List<Type>(memberType.GetInterfaces());
            // GetInterfaces on an interface type does not include that type itself, so a member
            // declared as IDictionary<,> is added explicitly.
            allTypes.Add(memberType);
            // If several IDictionary<,> interfaces are implemented, the first one found in the
            // list is used.
            Type bindableIDDictionary = allTypes.Find(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IDictionary<,>));
            if(bindableIDDictionary == null) { return null; }

            // type arguments to the dictionary
            var typeArgs = bindableIDDictionary.GetGenericArguments();
            // we don't support non-Enum dictionaries
            if(typeArgs[0].IsEnum == false) { return null; }

            // are the type args Bindables?
            if(typeArgs[1].IsGenericType == false || typeArgs[1].GetGenericTypeDefinition() != typeof(Bindable<>)) {
                // The value type must be exactly Bindable<T>. A subclass of Bindable<T> is
                // rejected.
                return null;
            }

            // For example, Dictionary<E, Bindable<float>> with E an enum sets keyType to E and
            // returns float.
            keyType = typeArgs[0];
            // If the IDictionary<Enum,Bindable<T>> is type T.
            return typeArgs[1].GetGenericArguments()[0];
        }


        /// <summary>
        /// Examines a type for whether is Bindable<T>, returning the T type if so.
        /// </summary>
        public static Type GetBindableValueType(Type memberType) {
            if(memberType == null) { return null; }
            // Only Bindable<T> itself matches. A type deriving from Bindable<T> returns null.
            if(!memberType.IsGenericType || memberType.GetGenericTypeDefinition() != typeof(Bindable<>)) { return null; }
            return memberType.GetGenericArguments()[0];
        }

        /// <summary>
        /// Checks if a type is a Bindable of some type T. If the type is an IDictionary<Enum,Bindable<T>>, the value type of that
        /// IDictionary is returned as T.
        /// </summary>
        public static Type UnifiedBindableValueType(Type memberType) {
            Type keyType;
            return UnifiedBindableValueType(memberType, out keyType);
        }

        /// <summary>
        /// Checks if a type is a Bindable of some type T. If the type is an IDictionary<Enum,Bindable<T>>, the value type of that
        /// IDictionary is returned as T, and the enum is returned as keyType.
        /// </summary>
        public static Type UnifiedBindableValueType(Type memberType, out Type keyType) {
            // The dictionary shape is tested first. keyType stays null when the member is a plain
            // Bindable<T>.
            return GetBindableDictionaryValueType(memberType, out keyType) ?? GetBindableValueType(memberType);
        }

        /// <summary>
        /// Returns the attribute or null, where T is a System.Attribute
        /// </summary>
        public static T GetAttribute<T>(MemberInfo member) where T : System.Attribute {
            return GetAttribute<T>(member, true);
        }

        /// <summary>
        /// Returns the attribute or null, where T is a System.Attribute
        /// </summary>
        public static T GetAttribute<T>(MemberInfo member, bool inherit) where T : System.Attribute {
            foreach(object attr in member.GetCustomAttributes(typeof(T), inherit)) {
                // Only the first matching attribute is returned. Inherited attributes are included
                // when inherit is true.
                return attr as T;
            }
            return null;
        }

        /// <summary>
        /// Returns the attribute or null, where T is a System.Attribute
        /// </summary>
        public static T GetAttribute<T>(Type type) where T : System.Attribute {
            return GetAttribute<T>(type, true);
        }

        /// <summary>
        /// Returns the attribute or null, where T is a System.Attribute
        /// </summary>
        public static T GetAttribute<T>(Type type, bool inherit) where T : System.Attribute {
            foreach(object attr in type.GetCustomAttributes(typeof(T), inherit)) {
                return attr as T;
            }
            return null;
        }

        /// <summary>
        /// Binds the values of source to the corresponding bindable of the target. The two dictionaries do not need to store the same keys.
        /// </summary>
        public static void Populate<TKey, TValue>(this IDictionary<TKey, Bindable<TValue>> target, IDictionary<TKey, TValue> source) {
            foreach(var kvp in source) {
                // Every source key must already exist in target, or a standard Dictionary indexer
                // throws KeyNotFoundException. Keys that exist only in target keep their values.
                // Existing bindables are updated in place, so their listeners stay attached.
                target[kvp.Key].Value = kvp.Value;
            }
        }

        /// <summary>
        /// Binds the values of source to the corresponding bindable of the target. The two dictionaries do not need to store the same keys.
        /// </summary>
        public static void Populate<TKey,TValue1, TValue2>(this IDictionary<TKey, Bindable<TValue2>> target, IDictionary<TKey, TValue1> source, Func<TValue1, TValue2> valueConverter) {
            foreach(var kvp in source) {
                // The converter runs once per source entry.
                target[kvp.Key].Value = valueConverter(kvp.Value);
            }
        }

        /// <summary>
        /// Binds the values of source to the corresponding bindable of the target. The two dictionaries do not need to store the same keys.
        /// </summary>
        public static void Populate<TKey1,TKey2, TValue>(this IDictionary<TKey2, Bindable<TValue>> target, IDictionary<TKey1, TValue> source, Func<TKey1, TKey2> keyConverter) {
            foreach(var kvp in source) {
                // If two source keys convert to the same target key, the one enumerated last sets
                // the value.
                target[keyConverter(kvp.Key)].Value = kvp.Value;
            }
        }

        /// <summary>
        /// Binds the values of source to the corresponding bindable of the target. The two dictionaries do not need to store the same keys.
        /// </summary>
        public static void Populate<TKey1, TKey2, TValue1, TValue2>(this IDictionary<TKey2, Bindable<TValue2>> target, IDictionary<TKey1, TValue1> source, Func<TKey1, TKey2> keyConverter, Func<TValue1, TValue2> valueConverter) {
            foreach(var kvp in source) {
                target[keyConverter(kvp.Key)].Value = valueConverter(kvp.Value);
            }
        }
    }
}
