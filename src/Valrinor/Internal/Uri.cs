using System;

namespace Valrinor.Internal
{
    class Uri
    {
        public Uri()
        {
        }

        static readonly string scheme = "NZSDK";

        string build()
        {
            var domain = "";
            var subDomain = "";

            return scheme + "://" + domain + "." + subDomain;
        }

    }
}
