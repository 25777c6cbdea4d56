/*
 * Provides shared building blocks for the client kit: a lazily created plain singleton, a scene
 * singleton that registers itself when Unity wakes its component, a helper that fetches or adds a
 * component, a string-keyed record with typed lookups, an operation result with numeric codes, and
 * JSON mapping pieces. NZSingletonMonobehaviour builds on NZMonoBehaviour, whose
 * AddMissingComponent it calls during Awake to find or attach both the required companion
 * component and the singleton itself. NZMapObject reads through NZDictionaryExtensions and writes
 * its JSON form through NZJson. The JSON attributes are inspected by reflection, with enum values
 * resolved to their static fields before any attribute lookup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;


namespace Valrinor.Base
{
	#region NZSingleton

	/// <summary>
	/// Gives each closed type T exactly one shared instance, built with T's public parameterless
	/// constructor, which the new() constraint requires.
	/// </summary>
	public class NZSingleton<T> where T : class, new()
	{
		/// <summary>
		/// Protected so the singleton holder itself is only created through derived types.
		/// </summary>
		protected NZSingleton () { }
		public static T Instance
		{
			// Reading Nested.instance triggers the nested type's initializer, which the runtime
			// runs once per T, so every caller sees the same object without explicit locking.
			get { return Nested.instance; }
		}

		/// <summary>
		/// Keeping the field in a nested class means the instance is built when Instance is first
		/// read, not when NZSingleton&lt;T&gt; itself is touched.
		/// </summary>
		class Nested
		{
			internal static readonly T instance = new T ();
		}
	}
	#endregion
}

namespace Valrinor.Base
{
	#region NZSingletonMonobehaviour
	/// <summary>
	/// Unity adds the required component whenever this component is added in the editor or through
	/// AddComponent, so the companion is present before Awake runs.
	/// </summary>
	[RequireComponent (typeof (NZDontDestroyOnLoad))]
	public class NZSingletonMonobehaviour<T> : NZMonoBehaviour where T : MonoBehaviour
	{
		/// <summary>
		/// Guards both the write in Awake and reads of Instance, so a reader on another thread sees
		/// either null or a fully assigned reference.
		/// </summary>
		static readonly object _lock = new object ();
		
		/// <summary>
		/// Stays null until some instance's Awake has run; a later Awake on another object replaces
		/// it, so the last woken instance wins.
		/// </summary>
		static T _instance;
		
		/// <summary>
		/// Returns null if read before any Awake, for example from another component's Awake that
		/// Unity happens to run first.
		/// </summary>
		public static T Instance {
			get {
				lock (_lock) {
					return _instance;
				}
			}
		}
		
		/// <summary>
		/// Runs once per component when Unity wakes it; when T is the subclass itself, GetComponent
		/// finds this very component and no duplicate is added.
		/// </summary>
		void Awake ()
		{
			lock (_lock) {
				// Repeats the guarantee of RequireComponent at run time; if the companion is
				// already present, no second copy is added.
				AddMissingComponent<NZDontDestroyOnLoad> ();
				// Returns the existing T on this GameObject, or a newly added one, and publishes
				// it as the shared instance.
				_instance = AddMissingComponent<T> ();
			}
		}
	}
	#endregion
}

namespace Valrinor.Base
{
	#region NZMonoBehaviour
	/// <summary>
	/// Base for the kit's components, adding a get-or-add helper for components on the same
	/// GameObject.
	/// </summary>
	public class NZMonoBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Idempotent: calling it twice for the same T returns the same component rather than
		/// stacking two.
		/// </summary>
		public T AddMissingComponent<T> () where T : Component
		{
			var gameObject = base.gameObject;
			
			T component = gameObject.GetComponent<T> ();
			// Uses Unity's overloaded equality, so a destroyed component also compares equal to
			// null and gets replaced by a fresh one.
			if (component == null) {
				component = gameObject.AddComponent<T> ();
			}
			
			return component;
		}
    }
    #endregion
}

namespace Valrinor.Base
{
    #region NZMapObject
    /// <summary>
    /// Wraps a string-keyed dictionary, typically decoded JSON, and exposes it through typed
    /// lookups.
    /// </summary>
    public class NZMapObject
    {
        /// <summary>
        /// Never null after construction; both constructors assign it, and the lookups rely on
        /// that.
        /// </summary>
        protected Dictionary<string,object> m_dic;
        /// <summary>
        /// Hands out the live dictionary, so changes made through it are seen by every lookup on
        /// this object.
        /// </summary>
        public Dictionary<string,object> dictionary {
            get { return m_dic; }
        }
        
        #region constructor

        public NZMapObject ()
        {
            m_dic = new Dictionary<string,object> ();
        }

        /// <summary>
        /// Keeps the given dictionary by reference rather than copying it, so later changes by the
        /// caller show up here; a null argument yields an empty record instead.
        /// </summary>
        public NZMapObject (Dictionary<string,object> dic)
        {
            if (dic != null)
                m_dic = dic;
            else
                m_dic = new Dictionary<string,object> ();
        }

        #endregion

        #region get attribute

        /// <summary>
        /// Get the value for a key (e.g. "user_id" would return an object with the user id, or null if not found)
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> key string
        /// </param>
        /// <returns>
        /// A <see cref="System.Object"/> value, or null if not found
        /// </returns>
        public object getAttribute (string key)
        {
            // A null key makes ContainsKey throw; the exception is logged and the method falls
            // through to return null.
            try {
                if (m_dic.ContainsKey (key))
                    return m_dic [key];
            } catch (Exception e) {
                NZDebug.Exception (e);
            }
            // Also reached when the key is absent, so null means either missing, a null key, or a
            // stored null value.
            return null;
        }

        /// <summary>
        /// Get the value for a key as an int
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> key string
        /// </param>
        /// <param name="attribute">
        /// A <see cref="System.Int32"/> an int passed by reference
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> was the operation a success?
        /// </returns>
        public bool getAttribute (string key, ref int attribute)
        {
            // Delegates the lookup and conversion to NZDictionaryExtensions; the ref parameter
            // means the caller must initialise the variable before the call.
            return NZDictionaryExtensions.GetAsInt32 (m_dic, key, ref attribute);
        }

        /// <summary>
        /// Get the value for a key as a string
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> key string
        /// </param>
        /// <param name="attribute">
        /// A <see cref="System.String"/> a string passed by reference
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> was the operation a success?
        /// </returns>
        public bool getAttribute (string key, ref string attribute)
        {
            return NZDictionaryExtensions.GetAsstring (m_dic, key, ref attribute);
        }

        /// <summary>
        /// Get the value for a key as a long
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> key string
        /// </param>
        /// <param name="attribute">
        /// A <see cref="System.Int64"/> a long passed by reference
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> was the operation a success?
        /// </returns>
        public bool getAttribute (string key, ref long attribute)
        {
            // Same pattern as the int overload; the bool result reports whether
            // NZDictionaryExtensions produced a value.
            return NZDictionaryExtensions.GetAsLong (m_dic, key, ref attribute);
        }

        /// <summary>
        /// Get the value for a key as a float
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> key string
        /// </param>
        /// <param name="attribute">
        /// A <see cref="System.Single"/> a float passed by reference
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> was the operation a success?
        /// </returns>
        public bool getAttribute (string key, ref float attribute)
        {
            return NZDictionaryExtensions.GetAsFloat (m_dic, key, ref attribute);
        }

        /// <summary>
        /// Get the value for a key as a double
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> key string
        /// </param>
        /// <param name="attribute">
        /// A <see cref="System.Double"/> a double passed by reference
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> was the operation a success?
        /// </returns>
        public bool getAttribute (string key, ref double attribute)
        {
            return NZDictionaryExtensions.GetAsDouble (m_dic, key, ref attribute);
        }

        /// <summary>
        /// Get an int[] array of values for a key string
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> key string
        /// </param>
        /// <param name="attribute">
        /// A <see cref="System.Int32[]"/> int[] array of values passed by reference
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> was the operation a success?
        /// </returns>
        public bool getAttribute (string key, out int[] attribute)
        {
            // Unlike the scalar overloads this one uses out, so the callee always assigns the
            // array and the caller need not initialise it.
            return NZDictionaryExtensions.GetAsIntArray (m_dic, key, out attribute);
        }

        /// <summary>
        /// Get a string[] array of values for a key string
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> key string
        /// </param>
        /// <param name="attribute">
        /// A <see cref="System.string[]"/> string[] array of values passed by reference
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> was the operation a success?
        /// </returns>
        public bool getAttribute (string key, out string[] attribute)
        {
            return NZDictionaryExtensions.GetAsstringArray (m_dic, key, out attribute);
        }

        /// <summary>
        /// Get a Dictionary<string, object> for a key string
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> key string
        /// </param>
        /// <param name="attribute">
        /// A <see cref="Dictionary<string, object>"/> dictionary value passed by reference
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> was the operation a success?
        /// </returns>
        public bool getAttribute (string key, out Dictionary<string,object> attribute)
        {
            // Useful for nested JSON objects; the result can be wrapped in a new NZMapObject to
            // read its fields with the same typed lookups.
            return NZDictionaryExtensions.GetAsDictionary (m_dic, key, out attribute);
        }

        /// <summary>
        /// Get a Dictionary<string, object>[] array of values for a key string
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> key string
        /// </param>
        /// <param name="attribute">
        /// A <see cref="Dictionary<string, object>[]"/> array of dictionary values, passed by reference
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> was the operation a success?
        /// </returns>
        public bool getAttribute (string key, out Dictionary<string,object>[] attribute)
        {
            // Targets keys holding a list of JSON objects, delivered as one dictionary per
            // element.
            return NZDictionaryExtensions.GetAsArrDictionary (m_dic, key, out attribute);
        }

        #endregion

        #region setAttribute

        // we have not exposed this publicly - use the specialized add methods instead
        protected bool setAttribute (string key, object attribute)
        {
            // The indexer adds a new key or overwrites an existing one; a null key throws and is
            // logged, and the method then returns false.
            try {
                m_dic [key] = attribute;
                return true;
            } catch (Exception e) {
                NZDebug.Exception (e);
            }
            return false;
        }

        #endregion

        #region display

        // read only
        public override string ToString ()
        {
            // Serialises the live dictionary each time it is called, so the text always reflects
            // the current contents.
            return NZJson.ObjectToJson (this.dictionary);
        }
        #endregion
    }
    #endregion
}

namespace Valrinor.Base
{
	#region NZResult
	/// <summary>
	/// Carries the outcome of an operation: a code, a readable description and an integer status.
	/// </summary>
	public class NZResult
	{
		/// <summary>
		/// Zero means success and every failure is negative.
		/// </summary>
		public enum ResultCode
		{
			SUCCESS					= 0,
			INVALID_ARGUMENT		= -1,
			CONNECTION_FAILED 		= -2,
			TIMEOUT 				= -3,
			INVALID_SERVER_RESPONSE	= -4,
			PARSING_FAILED			= -5,
			INTERNAL_ERROR			= -99
		}
		
		ResultCode 	m_code;
		string 		m_description;
		/// <summary>
		/// Left at 0 by the two shorter constructors and by the dictionary constructor when no
		/// "status" key is present.
		/// </summary>
		int			m_status;
		
		public ResultCode code {
			get { return m_code; }
		}
		
		public string description {
			get { return m_description; }
		}

		public int status {
			get { return m_status; }
		}
		
		/// <summary>
		/// Uses an empty description, whereas the dictionary constructor leaves it null when the
		/// key is absent.
		/// </summary>
		public NZResult() : this (ResultCode.SUCCESS, "") {}

		public NZResult(ResultCode code, string description) {
			m_code = code;
			m_description = description;
		}

		public NZResult(ResultCode code, string description, int status) {
			m_code = code;
			m_description = description;
		    m_status = status;
		}

		/// <summary>
		/// Fills only the fields whose keys exist; the rest keep their defaults, code SUCCESS and
		/// description and status null and 0. For {"code": -3} the boxed int -3 unboxes to TIMEOUT.
		/// The casts are unboxing casts, so each value must already be of the matching type, or an
		/// InvalidCastException is thrown.
		/// </summary>
		public NZResult(Dictionary<string,object> dic) {
			if (dic.ContainsKey("code"))
				m_code = (ResultCode) dic["code"];
			if (dic.ContainsKey("description"))
				m_description = (string) dic["description"];
			if (dic.ContainsKey("status"))
				m_status = (int) dic["status"];
		}
		
		/// <summary>
		/// Looks only at the code; a non-zero status with code SUCCESS still counts as success.
		/// </summary>
		public bool isSuccess() {
			return code == ResultCode.SUCCESS;
		}

		public override string ToString() {
			// Shows code and description but not status; an enum name such as TIMEOUT appears
			// rather than -3.
			return "NZResult(" + code + ", " + description + ")";
		}
	}
	#endregion
}



namespace Valrinor.Base.Pathfinding.Serialization.JsonFx
{
    #region DataReaderProvider

    /// <summary>
    /// Default implementation of IDataReaderProvider
    /// </summary>
    public class DataReaderProvider : IDataReaderProvider
    {
        #region Fields (1)

        /// <summary>
        /// Holds a dictionary of readers by their Content-Type
        /// </summary>
        private readonly IDictionary<string, IDataReader> ReadersByMime =
            new Dictionary<string, IDataReader>(StringComparer.OrdinalIgnoreCase);

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="readers">
        /// Sequence of IDataReader instances.
        /// </param>
        public DataReaderProvider(IEnumerable<IDataReader> readers)
        {
            // A null sequence is allowed and produces a provider that finds nothing.
            if (readers != null)
            {
                foreach (IDataReader reader in readers)
                {
                    // Readers without a content type are skipped, since they could never be found
                    // by Find.
                    if (!String.IsNullOrEmpty(reader.ContentType))
                    {
                        // Assigning through the indexer means a later reader with the same content
                        // type, compared ignoring case, replaces an earlier one rather than
                        // throwing.
                        ReadersByMime[reader.ContentType] = reader;
                    }
                }
            }
        }

        #endregion Constructors

        #region Methods (1)

        // Public Methods (1) 

        /// <summary>
        /// Discovers a suited IDataReader based on the Content-Type
        /// value from an HttpRequest Header.
        /// </summary>
        /// <param name="contentTypeHeader"></param>
        /// <returns></returns>
        public IDataReader Find(string contentTypeHeader)
        {
            // Reduces the raw header to its media type before lookup, so extra parts such as
            // parameters do not stop a match.
            string mimeType = DataWriterProvider.ParseMediaType(contentTypeHeader);

            // Keys compare ignoring case, so a parsed "Application/JSON" finds a reader registered
            // as "application/json".
            if (ReadersByMime.ContainsKey(mimeType))
            {
                return ReadersByMime[mimeType];
            }

            // Callers must handle null when no reader handles the media type.
            return null;
        }

        #endregion Methods
    }

    #endregion
    #region JsonIgnore

    /// <summary>
    /// Defines a property or field not to be serialized
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class JsonIgnoreAttribute : Attribute
    {
        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        public JsonIgnoreAttribute()
        {
        }

        #endregion Constructors

        #region Methods (2)

        // Public Methods (2) 

        /// <summary>
        /// Tests if the object is decorated with the attribute type being
        /// examined.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsJsonIgnore(object value)
        {
            // A null value is reported as not ignored rather than raising an error.
            if (value == null)
            {
                return false;
            }

            Type type = value.GetType();
            ICustomAttributeProvider provider = null;

            // enum values are represented by static FieldInfo
            if (TypeCoercionUtility.GetTypeInfo(type).IsEnum)
            {
                // The enum value is turned into its name, and that name selects the public static
                // field carrying any attributes.
                provider = TypeCoercionUtility.GetTypeInfo(type).GetField(
                    Enum.GetName(type, value));
            }
            else
            {
                // Non-enum values must already carry attributes themselves, for example a
                // PropertyInfo or FieldInfo.
                provider = value as ICustomAttributeProvider;
            }

            if (provider == null)
            {
                // Signals that the argument is neither an enum value nor a reflection member, so
                // attributes cannot be looked up for it.
                throw new ArgumentException();
            }

            // NOTE: always check for inheriting attribute definitions
            return provider.IsDefined(typeof(JsonIgnoreAttribute), true);
        }

        /// <summary>
        /// Tests if the object is decorated with the attribute type being
        /// examined.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsXmlIgnore(object value)
        {
            // Mirrors IsJsonIgnore's argument checks, so invalid input fails the same way for
            // both.
            if (value == null)
            {
                return false;
            }

            Type type = value.GetType();
            ICustomAttributeProvider provider = null;

            // enum values are represented by static FieldInfo
            if (TypeCoercionUtility.GetTypeInfo(type).IsEnum)
            {
                provider = TypeCoercionUtility.GetTypeInfo(type).GetField(
                    Enum.GetName(type, value));
            }
            else
            {
                provider = value as ICustomAttributeProvider;
            }

            if (provider == null)
            {
                throw new ArgumentException();
            }

            // Reached only after the argument checks, so a valid value is never reported as
            // ignored here.
            return false; // NO SUPPORT for XmlIgnore
        }

        #endregion Methods
    }

    #endregion
    #region JsonMember

    /// <summary>
    /// Defines a field or property to always be serialized even if not public
    /// </summary>
    public class JsonMemberAttribute : Attribute
    {
        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        public JsonMemberAttribute()
        {
        }

        #endregion Constructors
    }

    #endregion
    #region JsonName

    /// <summary>
    /// Specifies the short type name used when serializing.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class JsonNameAttribute : Attribute
    {
        #region Fields (1)

        /// <summary>
        /// Holds the value of the name for JSON serialization of the decorated object
        /// </summary>
        private string jsonName = null;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        public JsonNameAttribute()
        {
        }

        /// <summary>
        /// Ctor.
        /// </summary>
        public JsonNameAttribute(string jsonName)
        {
            // Stores the name used for the decorated member or enum value; the parameterless
            // constructor leaves it null until Name is set.
            this.jsonName = jsonName;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets and sets the property name used for JSON data
        /// </summary>
        public string Name
        {
            get
            {
                return this.jsonName;
            }
            set
            {
                this.jsonName = value;
            }
        }

        #endregion Properties

        #region Methods (1)

        // Public Methods (1) 

        /// <summary>
        /// Gets the value of a JsonNameAttribute
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetJsonName(object value)
        {
            // Null input yields null, the same result as a member with no JsonNameAttribute.
            if (value == null)
            {
                return null;
            }

            Type type = value.GetType();
            MemberInfo member = null;

            // enum values are represented by static FieldInfo
            if (TypeCoercionUtility.GetTypeInfo(type).IsEnum)
            {
                string name = Enum.GetName(type, value);
                // An enum value without a declared name, such as a combination of flags, has no
                // field to inspect, so it simply gets no JSON name.
                if (String.IsNullOrEmpty(name))
                {
                    return null;
                }

                member = TypeCoercionUtility.GetTypeInfo(type).GetField(name);
            }
            else
            {
                // Anything that is neither an enum nor a MemberInfo leaves member null and is
                // rejected below.
                member = value as MemberInfo;
            }

            if (object.Equals(member, null))
            {
                throw new ArgumentException();
            }

            // Reads a single attribute of this type from the member; the overload used also
            // searches inherited declarations.
            JsonNameAttribute attribute = Attribute.GetCustomAttribute(
                member, typeof(JsonNameAttribute)) as JsonNameAttribute;

            // Can still be null when the attribute exists but was built without a name and Name
            // was never set.
            return (attribute != null) ? attribute.Name : null;
        }

        #endregion Methods
    }

    #endregion
    #region JsonOptIn

    /// <summary>
    /// Marks a type as explicitly serialized (opt-in).
    /// </summary>
    public class JsonOptInAttribute : Attribute
    {
        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        public JsonOptInAttribute()
        {
        }

        #endregion Constructors
    }

    #endregion
    #region JsonUseTypeHintAttribute

    /// <summary>
    /// Specifies that in an specific property type hinting format should be used when deserializing
    /// </summary>
    public class JsonUseTypeHintAttribute : Attribute
    {
        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        public JsonUseTypeHintAttribute()
        {
        }

        #endregion Constructors
    }

    #endregion
}
