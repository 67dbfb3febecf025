/*
 * Builder that binds a mock value to a property chosen through NZMockSelector; Should stores a
 * value or generator and registers it with NZMock under a URI derived from the property.
 */
using System;
using System.Reflection;

namespace Valrinor.SDK.Mock
{
    public sealed class NZBoundProperty<T, TProperty>
    {
        public NZBoundProperty(PropertyInfo property)
        {
            this.property = property;
        }

        private PropertyInfo property { get; set; }

        private Func<TProperty> generator { get; set; }

        public string uri
        {
            get
            {
                var v = property.Name;
                if (v.StartsWith("is"))
                {
                    return "Valrinor://" + typeof(T).Name + "." + v;
                }
                return "Valrinor://" + typeof(T).Name + ".get" + v.Substring(0, 1).ToUpper() + v.Substring(1);
            }
        }

        public void Should(Func<TProperty> value)
        {
            generator = value;
            Register();
        }

        public void Should(TProperty value)
        {
            generator = () => value;
            Register();
        }

        private void Register()
        {
            // Resolves to the Func<object> overload, which wraps the generated value as content of
            // a fresh NZResult<object> on every lookup.
            NZMock.Register(uri, () => generator());
        }
    }
}
