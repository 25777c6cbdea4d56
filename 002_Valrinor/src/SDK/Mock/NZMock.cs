/*
 * Lets tests register canned results for SDK calls by URI and hands them back when code looks a
 * URI up. Select and Method turn a lambda naming a property or method into a bound object. That
 * object builds its URI from the declaring type name without its first two characters plus the
 * member name. Should or WithoutContent then stores a generator in the static dictionary.
 * Generators run on each GetResult call, not at registration, and registering the same URI again
 * replaces the earlier entry.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection;
using Valrinor.Base;
using Valrinor.SDK.Internal.Broker;

namespace Valrinor.SDK.Mock
{
    public sealed class NZMock
    {
        private static Dictionary<string, Func<NZResult<object>>> mocks { get; set; }

        public static NZMockSelector<T> Select<T>() where T : NZObject<string, object>
        {
            return new NZMockSelector<T>();
        }

        /// <summary>
        /// Accepts only a lambda whose body is a direct method call, for example () =&gt;
        /// SomeType.DoWork(); the MethodInfo of that call decides the URI.
        /// </summary>
        public static NZBoundMethod<TReturn> Method<TReturn>(Expression<Func<NZResult<TReturn>>> methodLambda)
        {
            var callExpress = methodLambda.Body as MethodCallExpression;
            if (callExpress == null)
                throw new ArgumentException(string.Format("Expression '{0}' refers to a property, not a method.", methodLambda.ToString()));

            return new NZBoundMethod<TReturn>(callExpress.Method);
        }

        /// <summary>
        /// Replaces the dictionary, so calling it again drops every registered mock; the other
        /// members call it lazily while the dictionary is still null.
        /// </summary>
        public static void Initialize()
        {
            mocks = new Dictionary<string, Func<NZResult<object>>>();
        }
        
        internal static void Register(string uri, Func<object> value)
        {
            NZDebug.Debug("NZMock::Register : " + uri);
            if (mocks == null)
                NZMock.Initialize();
            // The wrapper calls value at lookup time, and the result's code and description stay
            // at the NZResult defaults.
            mocks[uri] = () => { return new NZResult<object>() { content = value() }; };
        }

        internal static void Register(string uri, Func<NZResult<object>> value)
        {
            NZDebug.Debug("NZMock::Register : " + uri);
            if (mocks == null)
                NZMock.Initialize();
            mocks[uri] = value;
        }

        internal static NZResult<object> GetResult(string uri)
        {
            if (mocks == null)
                NZMock.Initialize();
            NZDebug.Verbose("NZMock::GetResult : " + uri + " / " + mocks.ContainsKey(uri));
            // An unregistered URI gives null, not an empty result, so callers can tell that no
            // mock is set.
            return mocks.ContainsKey(uri) ? mocks[uri]() : null;
        }
    }

    public sealed class NZMockSelector<T>
    {
        public NZBoundProperty<T, TProperty> Property<TProperty>(Expression<Func<T, TProperty>> propertyLambda)
        {
            var type = typeof(T);

            var memberExpression = propertyLambda.Body as MemberExpression;
            if (memberExpression == null)
                throw new ArgumentException(string.Format("Expression '{0}' refers to a method, not a property.", propertyLambda.ToString()));

            var property = memberExpression.Member as PropertyInfo;
            if (property == null)
                throw new ArgumentException(string.Format("Expression '{0}' refers to a field, not a property.", propertyLambda.ToString()));

            // Passes for a property reached through T itself or through a base type of T; a lambda
            // that casts to an unrelated type and reads its property fails here.
            if (type != property.ReflectedType && !type.IsSubclassOf(property.ReflectedType))
                throw new ArgumentException(string.Format("Expresion '{0}' refers to a property that is not from type {1}.", propertyLambda.ToString(), type));

            return new NZBoundProperty<T, TProperty>(property);
        }
    }

    public sealed class NZBoundProperty<T, TProperty>
    {
        private PropertyInfo property { get; set; }

        private Func<TProperty> generator { get; set; }

        public string uri
        {
            get
            {
                string propertyName = property.Name;

                // the URI names the class without its NZ prefix, as the facade's own calls do
                if (propertyName.StartsWith("is"))
                    return "Valrinor://" + typeof(T).Name.Substring(2) + "." + propertyName;
                else
                    return "Valrinor://" + typeof(T).Name.Substring(2) + ".get" + propertyName.Substring(0, 1).ToUpper() + propertyName.Substring(1);
            }
        }

        public NZBoundProperty(PropertyInfo property)
        {
            this.property = property;
        }

        /// <summary>
        /// The function is called again on every lookup, so each result can differ.
        /// </summary>
        public void Should(Func<TProperty> value)
        {
            generator = value;
            Register();
        }

        /// <summary>
        /// The value is captured once, and every lookup returns that same value.
        /// </summary>
        public void Should(TProperty value)
        {
            generator = () => value;
            Register();
        }

        private void Register()
        {
            // The registered lambda reads generator through this object, so a later Should call
            // changes results even where the URI entry is not replaced.
            Mock.NZMock.Register(uri, () => (object)generator());
        }
    }

    public sealed class NZBoundMethod<TReturn>
    {
        private MethodInfo method { get; set; }

        private Func<int> codeGenerator { get; set; }

        private Func<string> descriptionGenerator { get; set; }

        private Func<TReturn> contentGenerator { get; set; }

        public string uri
        {
            get
            {
                return "Valrinor://" + method.DeclaringType.Name.Substring(2) + "." + method.Name.Substring(0, 1).ToLower() + method.Name.Substring(1);
            }
        }

        public NZBoundMethod(MethodInfo method)
        {
            this.method = method;
        }

        public NZBoundMethod<TReturn> Code(Func<int> value)
        {
            codeGenerator = value;
            return this;
        }

        public NZBoundMethod<TReturn> Code(int value)
        {
            codeGenerator = () => value;
            return this;
        }

        public NZBoundMethod<TReturn> Description(Func<string> value)
        {
            descriptionGenerator = value;
            return this;
        }

        public NZBoundMethod<TReturn> Description(string value)
        {
            descriptionGenerator = () => value;
            return this;
        }

        public void Should(Func<TReturn> value)
        {
            contentGenerator = value;
            Register();
        }

        public void Should(TReturn value)
        {
            contentGenerator = () => value;
            Register();
        }

        /// <summary>
        /// Drops any content generator set earlier so that Register fills in default(TReturn).
        /// </summary>
        public void WithoutContent()
        {
            contentGenerator = null;
            Register();
        }

        private void Register()
        {
            // Missing parts default to a Success code, an empty description and default(TReturn)
            // content. These defaults are stored on the object, so they persist into later
            // registrations from it.
            if (codeGenerator == null)
                codeGenerator = () => NZResult.NZResultCode.Success;

            if (descriptionGenerator == null)
                descriptionGenerator = () => "";

            if (contentGenerator == null)
                contentGenerator = () => default(TReturn);

            // The lambda reads the generators through this object, so a later Code or Description
            // call changes the results of this registration too, even without calling Should
            // again. Each lookup builds a new NZResult.
            Mock.NZMock.Register(uri, () => new NZResult<object>() {
                code = codeGenerator(),
                description = descriptionGenerator(),
                content = contentGenerator()
            });
        }
    }
}
