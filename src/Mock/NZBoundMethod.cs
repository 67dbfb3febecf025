/*
 * Fluent builder that binds a mock result to a method obtained through NZMock.Method. Code and
 * Description store generators and return the builder for chaining. Should or WithoutContent ends
 * the chain by registering a result factory under the URI derived from the method, with any unset
 * generator filled by a default.
 */
using System;
using System.Reflection;

namespace Valrinor.SDK.Mock
{
    public sealed class NZBoundMethod<TReturn>
    {
        public NZBoundMethod(MethodInfo method)
        {
            this.method = method;
        }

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
        /// Clearing the generator makes Register substitute default(TReturn) as content.
        /// </summary>
        public void WithoutContent()
        {
            contentGenerator = null;
            Register();
        }

        /// <summary>
        /// Defaults are Success, an empty description and default(TReturn). The registered lambda
        /// reads the generator properties on every lookup, so each mock result calls them afresh
        /// and later changes through this same builder take effect.
        /// </summary>
        private void Register()
        {
            if (codeGenerator == null)
            {
                codeGenerator = () => NZResult.NZResultCode.Success;
            }
            if (descriptionGenerator == null)
            {
                descriptionGenerator = () => "";
            }
            if (contentGenerator == null)
            {
                contentGenerator = () => default(TReturn);
            }

            NZMock.Register(uri,
                    () => new NZResult<object>()
                {
                    code = codeGenerator(),
                    description = descriptionGenerator(),
                    content = contentGenerator()
                });
        }
    }
}
