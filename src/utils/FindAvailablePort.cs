/*
 * Searches upward from a start port for the first port that has no active UDP listener. A named
 * system-wide mutex, waited on without a timeout, keeps concurrent callers in other processes from
 * searching at the same time.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;

namespace ObjServer.code.utils
{
    public class FindAvailablePort
    {
        private const string PortReleaseGuid = "CE068CFE-E3C6-4A72-B19A-E2743E2B08C6";

        public static int FindNextAvailablePort(int startPort)
        {
            int PortStartIndex = startPort;
            // fInUse reads inverted: false means the current port was found among the listeners
            // and the search must move on.
            bool fInUse = true;
            Mutex mutexLock = new Mutex(false, "Global\\" + PortReleaseGuid);
            mutexLock.WaitOne();
            try
            {
                IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
                // The listener snapshot is taken once, so a port bound after this point is not
                // seen.
                System.Net.IPEndPoint[] Endpoints = ipGlobalProperties.GetActiveUdpListeners();
                do
                {
                    if (!fInUse)
                    {
                        PortStartIndex++;
                        fInUse = true;
                    }

                    foreach (var endpoint in Endpoints)
                    {
                        if (endpoint.Port != PortStartIndex) continue;
                        fInUse = false;
                        break;
                    }

                } while (!fInUse && PortStartIndex < 65535);

                // Example: starting at 5000 with listeners on 5000 and 5001 returns 5002. If the
                // port still matches a listener when 65535 is reached, an exception is thrown.
                if (!fInUse)
                {
                    throw new ApplicationException("Not able to find a free port.");
                }
                return PortStartIndex;
            }
            finally
            {
                mutexLock.ReleaseMutex();
                mutexLock.Dispose();
            }
        }
    }
}
