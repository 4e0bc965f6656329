using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;

namespace QA.Tests
{
    /// <summary>
    /// Inverter stand-ins, each a process of its own on a loopback address and the configured
    /// port, given as "address model serial version".
    /// </summary>
    public class Inverters : IDisposable
    {
        private readonly List<Process> processes = new List<Process>();

        public Inverters(params string[] inverters)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InverterStandIn.exe");
            foreach (string inverter in inverters)
            {
                string[] parts = inverter.Split(' ');
                Process process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2} {3} {4} {5}",
                    exe, parts[0], ConfigurationManager.AppSettings["InverterPort"], parts[1], parts[2], parts[3]))
                    { UseShellExecute = false, RedirectStandardOutput = true });
                processes.Add(process);
                // It says it is listening once it is.
                process.StandardOutput.ReadLine();
            }
        }

        public void Dispose()
        {
            foreach (Process process in processes)
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}
