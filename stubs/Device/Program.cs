// Stand-in for the phone, its console program: starts the app on the Android stand-in and reads
// the user's commands from standard input (see README.md), printing what the screen and the phone do.
using System;
using System.Collections.Generic;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "device-data", start = null;
            int sdk = 34, wordMs = 100;
            var without = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--sdk": sdk = int.Parse(args[i + 1]); break;
                    case "--word-ms": wordMs = int.Parse(args[i + 1]); break;
                    case "--without": without.Add(args[i + 1]); break;
                    case "--start": start = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            using (var phone = new Phone(data, Console.Out, sdk, wordMs, without))
            {
                phone.Start(start);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    phone.Run(line);
                }
                phone.Wait();
            }
            return 0;
        }
    }
}
