using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Dorneria.Desktop.Core;

namespace RequestRunner
{
    /// <summary>
    /// Does the App's part for the Core: runs the requests named on the command line (a function
    /// name, then its parameters), in order and in one process, through
    /// EndpointEngineGate.RequestParser with a queue, as NativeAssets does, and prints each JSON
    /// answer and then the messages queued.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            ConcurrentQueue<KeyValuePair<string, string>> transientAsyncCalls = new ConcurrentQueue<KeyValuePair<string, string>>();
            for (int i = 0; i < args.Length; i += 2)
            {
                string requestParameters = i + 1 < args.Length ? args[i + 1] : "";
                Console.WriteLine(args[i] + " => " + EndpointEngineGate.RequestParser(args[i], requestParameters, transientAsyncCalls));
                KeyValuePair<string, string> message;
                while (transientAsyncCalls.TryDequeue(out message))
                {
                    Console.WriteLine("  queued " + message.Key + ": " + message.Value);
                }
            }
        }
    }
}
