/*
 * Turns a lambda such as x => x.SomeProperty on type T into an NZBoundProperty, rejecting
 * expressions that are not a plain property access on T or on a type T derives from.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Valrinor.Base;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK.Mock
{
    public sealed class NZMockSelector<T>
    {
        public NZBoundProperty<T, TProperty> Property<TProperty>(Expression<Func<T, TProperty>> propertyLambda)
        {
            var type = typeof(T);

            // Anything other than a member access fails here, including a method call or a body
            // wrapped in a conversion.
            MemberExpression member = propertyLambda.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException(
                        string.Format(
                                "Expression '{0}' refers to a method, not a property.",
                                propertyLambda.ToString()));
            }

            // A member access to a field passes the first check but fails this one.
            PropertyInfo propInfo = member.Member as PropertyInfo;
            if (propInfo == null)
            {
                throw new ArgumentException(
                        string.Format(
                                "Expression '{0}' refers to a field, not a property.",
                                propertyLambda.ToString()));
            }

            // Passes when T is the property's reflected type or a subclass of it; otherwise the
            // lambda was written against some other type.
            if (type != propInfo.ReflectedType && !type.IsSubclassOf(propInfo.ReflectedType))
            {
                throw new ArgumentException(
                        string.Format(
                                "Expresion '{0}' refers to a property that is not from type {1}.",
                                propertyLambda.ToString(),
                                type));
            }

            return new NZBoundProperty<T, TProperty>(propInfo);
        }
    }
}
