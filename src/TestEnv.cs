/*
 * Test hooks that change the dummy broker's canned responses, with a one-slot semaphore
 * serializing changes to the default response.
 */
using UnityEngine;
using System.Threading;
using ValrinorImpl.Common;
using Valrinor.SDK.Internal;
using Valrinor.SDK.Mock;
using Valrinor.Base;

namespace Valrinor.SDK
{
    internal sealed class TestEnv
    {
        public static Semaphore sync = new Semaphore(1, 1);
        public static bool enabled = false;
        public static string dummyResponse
        {
            get
            {
                return InterfaceBrokerDummy.dummyResponse;
            }
            // Waits up to one second for the slot, then logs and writes the response anyway; the
            // holder frees the slot with safeRelease.
            set
            {
                if (!sync.WaitOne(1000))
                {
                    Debug.LogError("TestEnv::sync::waitOne failed");
                }
                InterfaceBrokerDummy.dummyResponse = value;
            }
        }

        public static void defineResponse(string uri, string response)
        {
            InterfaceBrokerDummy.predefinedResponses[uri] = response;
        }

        /// <summary>
        /// Releasing a slot that is already free throws SemaphoreFullException, which is ignored,
        /// so extra calls leave the count at one.
        /// </summary>
        public static void safeRelease()
        {
            try
            {
                sync.Release();
            }
            catch (SemaphoreFullException)
            {
            }
        }

        public static void restoreDefault()
        {
            InterfaceBrokerDummy.dummyResponse = "[200, \"Success\", {}]";
        }
    }
}
