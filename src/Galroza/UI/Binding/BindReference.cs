using System;
using System.Reflection;

namespace Galroza.UI.Binding {
    /// <summary>
    /// Links to a BindReference in a binding tree.
    /// </summary>
    [Serializable]
    public class BindReference {

        // These serialized fields are how the referenced BindReference is Linked.

        /// <summary>
        /// The component which houses this BindReference
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.Object target;

        /// <summary>
        /// The serialized name of the member linked
        /// </summary>
        [UnityEngine.SerializeField]
        string memberName;

        /// <summary>
        /// For Dictionary members, this is the int typecast of the referenced key
        /// </summary>
        [UnityEngine.SerializeField]
        int key;



        // These are the cached values this class uses to avoid reflection or dictionary lookups every time this tree node's Value is retrieved

        /// <summary>
        /// The memberInfo for the referenced member, this is either a FieldInfo, PropertyInfo, or MethodInfo
        /// </summary>
        MemberInfo cachedMemberInfo;

        /// <summary>
        /// The referenced member's Bindable value type
        /// </summary>
        Type cachedValueType;

        /// <summary>
        /// The Dictionary key type, if this referenced a dictionary, else NULL
        /// </summary>
        Type cachedKeyType;

        /// <summary>
        /// For instance where the member is a dictionary, this stores the dictionary key the BindReference references
        /// </summary>
        object cachedKey;

        /// <summary>
        /// The default value of this member, as set by the EditorValue attribute
        /// </summary>
        object defaultValue;

        /// <summary>
        /// The referenced member's IBindable interface
        /// </summary>
        IBindable cachedBindable;

        /// <summary>
        /// The referenced member, if a dictionary, this is the Dictionary
        /// </summary>
        System.Collections.IDictionary cachedDictionary;

        /// <summary>
        /// Whether or not the meta data has been cached yet, the meta data is considered all the data that is constant per-session and can be reset by ResetCache
        /// </summary>
        bool metaDataCached;

        /// <summary>
        /// Whether or not the data has been cached yet, the data is the runtime data that ResetCache clears
        /// </summary>
        bool dataCached;

        /// <summary>
        /// Whether or not this BindReference is currently listening for bindable value change callbacks
        /// </summary>
        bool listening;

        /// <summary>
        /// The event called whenever the member's (or the corresponding dictionary key member's) internal value changes.
        /// </summary>
        public event System.Action OnValueChanged = delegate { };

        /// <summary>
        /// Call this method if you know the underlying object semantics of this node have changed, so that the member info can be recached.
        /// </summary>
        public void ResetCache() {
            // Clearing both flags makes the next read of Member, ValueType, KeyType or the
            // bindable re-run reflection and re-read the member from the target.
            metaDataCached = false;
            dataCached = false;
        }

        /// <summary>
        /// An unset reference has IsSet false, so every getter returns null and GetValue returns
        /// default(T).
        /// </summary>
        public BindReference() {
            target = null;
            memberName = string.Empty;
            key = 0;
        }

        public BindReference(UnityEngine.Object target, string memberName, int key = 0) {
            this.target = target;
            this.memberName = memberName;
            this.key = key;
        }

        public UnityEngine.Object Target {
            get { return target; }
        }

        public string MemberName {
            get { return memberName; }
        }

        public int Key {
            get { return key; }
        }

        /// <summary>
        /// Returns the value type of the referenced member, this is returned as the unified IBindable type, so if the reference member is a Dictionary,
        /// this will return the Dictionary's value type as seen in DictionaryOneWayReference<TDictionary,TKey,TValue>.Dict.Value
        /// This will return null if this BindReference does not reference anything.
        /// </summary>
        public Type ValueType {
            get {
                // An unset reference returns null here instead of reflecting on a null target.
                if(IsSet == false) { return null; }
                if(metaDataCached == false) { CacheMetaData(); }
                return cachedValueType;
            }
        }

        /// <summary>
        /// Returns the MemberInfo of the referenced member, which will either be a FieldInfo, PropertyInfo, or MethodInfo.
        /// This will return null if this BindReference does not reference anything.
        /// </summary>
        public MemberInfo Member {
            get {
                if(IsSet == false) { return null; }
                if(metaDataCached == false) { CacheMetaData(); }
                return cachedMemberInfo;
            }
        }

        public Type KeyType {
            get {
                if(IsSet == false) { return null; }
                if(metaDataCached == false) { CacheMetaData(); }
                return cachedKeyType;
            }
        }

        // internal getter for the bindable backing behind the referenced member, this will be the bindable itself, or the dictionary value, given
        // that the referenced member is a Dictionary
        IBindable CachedBindable {
            get {
                if(IsSet == false) { return null; }
                if(dataCached == false) { CacheData(); }
                return cachedBindable;
            }
        }

        // internal getter for the dictionary the referenced member, if that member is a Dictionary
        System.Collections.IDictionary CachedDictionary {
            get {
                if(IsSet == false) { return null; }
                if(dataCached == false) { CacheData(); }
                return cachedDictionary;
            }
        }


        /// <summary>
        /// Returns true if this BindReference is linked to a member.
        /// </summary>
        public bool IsSet {
            // For a UnityEngine.Object, != null uses Unity's overloaded comparison, so a destroyed
            // target also counts as unset.
            get { return this.target != null && string.IsNullOrEmpty(this.memberName) == false; }
        }

        public void ValueChangedHandler() {
            OnValueChanged();
        }

        /// <summary>
        /// Start Listening for Bindable ValueChanged events
        /// </summary>
        public void StartListening() {
            if(listening) { return; }
            if(!this.dataCached && IsSet) { CacheData(); }
            IBindable bindable = GetIBindable();
            // listening becomes true only when a bindable was found. If the member does not
            // resolve yet, the flag stays false and a later call can still attach.
            if(bindable != null) { bindable.AddListener(ValueChangedHandler); listening = true; }
        }

        /// <summary>
        /// Stop Listening for Bindable ValueChanged events
        /// </summary>
        public void StopListening() {
            if(!listening) { return; }
            if(dataCached == false && IsSet) { CacheData(); }
            IBindable bindable = GetIBindable();
            // A destroyed target leaves no bindable to detach from, but listening is cleared either
            // way, so StartListening can attach to a new target.
            if(bindable != null) { bindable.RemoveListener(ValueChangedHandler); }
            listening = false;
        }

        /// <summary>
        /// Get the referenced node's value, typed to T
        /// Only works if T is the unified object type of this BindReference
        /// e.g. GetValue<int>() will NOT work if ValueType is Dictionary<DictEnum, Bindable<int>>
        /// in that case you need GetValue<Dictionary<DictEnum, Bindable<int>>>()
        /// </summary>
        public T GetValue<T>() {
            // If T is the corresponding unified type of the underlying member
            if(typeof(T) == ValueType) {
                // return the corresponding bindable's value
                Bindable<T> bindable = GetBindable<T>();
                // ValueType is already unwrapped. For a member of type IDictionary<E,
                // Bindable<int>>, T = int takes this path and reads the entry at the stored key. A
                // missing or differently typed bindable gives default(T).
                return (bindable == null) ? default(T) : bindable.Value;
            }
            // else, if T is string, we should try to report the string value of the BindReference's underlying object
            else if(typeof(T) == typeof(string)) {
                IBindable bindable = GetIBindable();
                // This path is reached only when T is string and ValueType is not. It reports the
                // value's ToString, or an empty string when no bindable resolves or its value is null.
                return (T)Convert.ChangeType((bindable == null) ? string.Empty : Convert.ToString(bindable.GetValue()), typeof(T));
            }
            // else, it can't convert to T, so it will throw; we should just return the unified bindable value
            else {
                IBindable bindable = GetIBindable();
                // This is an unboxing cast, so the boxed value must be exactly T. A boxed int read
                // as long throws InvalidCastException.
                return (bindable == null) ? default(T) : (T)bindable.GetValue();
            }
        }

        /// <summary>
        /// Sets the linked member to another BindReference.
        /// </summary>
        /// <param name="bindRef">The BindReference to link to</param>
        public void SetTarget(BindReference bindRef) {
            SetTarget(bindRef.Target, bindRef.MemberName, bindRef.Key);
        }

        /// <summary>
        /// Sets the linked member to the corresponding member of another object (in editor or runtime).
        /// </summary>
        /// <param name="target">The component which houses this BindReference</param>
        /// <param name="memberName">The serialized name of the member linked</param>
        public void SetTarget(UnityEngine.Object target, string memberName, int key = 0) {
            // The handler is detached from the old bindable before the fields change, otherwise it
            // would stay attached there. It is reattached to the new bindable at the end.
            bool wasListening = this.listening;
            if(this.listening) { this.StopListening(); }
            // only reset members if the new receiver isn't actually the same receiver
            if(this.target != target || this.memberName != memberName) {
                // With the same target and member, the member type and key type stay valid, so
                // only a key change skips the metadata reload.
                this.target = target;
                this.memberName = memberName;
                if(IsSet) { CacheMetaData(); }
            }
            this.key = key;
            // Data is always re-read, because a new key selects a different dictionary entry.
            if(IsSet) { CacheData(); }
            if(wasListening) { StartListening(); }
        }



        /// <summary>
        /// Checks if two BindReferences reference the same target, member, and key.
        /// </summary>
        public static bool SameTargetMember(BindReference first, BindReference second) {
            // Both arguments must be non-null. Targets are compared with Unity's == and names by
            // ordinal string equality.
            return first.Target == second.Target && first.MemberName == second.MemberName && first.Key == second.Key;
        }

        // Get the cached IBindable for this BindReference
        IBindable GetIBindable() {
            // A plain bindable member takes precedence. The dictionary path is used only when the
            // member was an enum-keyed dictionary.
            if(CachedBindable != null) {
                return CachedBindable;
            }
            else if(CachedDictionary != null) {
                // With a standard Dictionary, a missing key reads as null through the non-generic
                // indexer, so no bindable is returned.
                return CachedDictionary[cachedKey] as IBindable;
            }
            return null;
        }

        // Get the BindReference's cached value as a Bindable of type T
        Bindable<T> GetBindable<T>() {
            if(CachedBindable != null) {
                return CachedBindable as Bindable<T>;
            }
            else if(CachedDictionary != null) {
                return CachedDictionary[cachedKey] as Bindable<T>;
            }
            return null;
        }

        void CacheMetaData() {
            // The lookup uses the target's runtime type, so members declared on a subclass are
            // found.
            cachedMemberInfo = BindingUtils.GetMemberInfo(this.target.GetType(), memberName);
            if(cachedMemberInfo != null) {
                EditorValue attr = BindingUtils.GetAttribute<EditorValue>(cachedMemberInfo);
                defaultValue = (attr == null) ? null : attr.DefaultValue;
                // UnderlyingGetType returns null for members that cannot be read. The value type
                // and key type then also come out null.
                Type underlyingType = BindingUtils.UnderlyingGetType(cachedMemberInfo);
                cachedValueType = BindingUtils.UnifiedBindableValueType(underlyingType, out cachedKeyType);
            }
            else {
                cachedValueType = null;
                cachedKeyType = null;
                defaultValue = null;
            }

            // Outside play mode the flag is never set, so each getter re-reflects and picks up
            // edits to the serialized target and member in the editor.
            if(UnityEngine.Application.isPlaying) {
                metaDataCached = true;
            }
        }

        void CacheData() {
            // Reading KeyType goes through its getter, which fills cachedMemberInfo first whenever
            // the metadata is not cached.
            if(KeyType != null) {
                // try to get the dictionary as an id() dictionary
                object cachedObject = BindingUtils.GetMemberValue(cachedMemberInfo, target);
                cachedDictionary = cachedObject as System.Collections.IDictionary;
                // The serialized int converts to the enum by underlying value. Key 3 becomes the
                // KeyType value 3, whether or not a member of that enum is named for it.
                cachedKey = Enum.ToObject(KeyType, key);
                cachedBindable = null;
            }
            else {
                cachedDictionary = null;
                cachedKey = null;
                // A member whose value is not an IBindable leaves cachedBindable null.
                cachedBindable = BindingUtils.GetMemberValue(cachedMemberInfo, target) as IBindable;
            }

            if(UnityEngine.Application.isPlaying) {
                dataCached = true;
            }
        }

    }
}
