// Stand-in for EJiang.SharePluginLibrary.FileHandler.RunCommandUtils (outside library): runs an external program (ffmpeg) and reports its error output lines.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace EJiang.SharePluginLibrary.FileHandler
{
    public class RunCommandUtils : IDisposable
    {
        /// <summary>Every instance not yet disposed; Dispose removes it.</summary>
        public static List<RunCommandUtils> AllUtils = new List<RunCommandUtils>();

        private readonly Process process;
        private bool disposed;
        private bool running;

        /// <param name="fileName">program to run</param>
        /// <param name="arguments">its command line</param>
        /// <param name="workingDirectory">working folder; empty for the current one</param>
        /// <param name="showWindow">whether the program gets a console window</param>
        public RunCommandUtils(string fileName, string arguments, string workingDirectory, bool showWindow)
        {
            process = new Process();
            process.StartInfo = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = !showWindow,
                RedirectStandardError = true,
                WorkingDirectory = string.IsNullOrEmpty(workingDirectory) ? string.Empty : workingDirectory
            };
            process.ErrorDataReceived += (sender, e) => ErrorDataReceived?.Invoke(this, e);
            lock (AllUtils)
            {
                AllUtils.Add(this);
            }
        }

        /// <summary>A value the caller attaches to this run.</summary>
        public object Object1 { get; set; }

        /// <summary>Each line the program writes to standard error (sender is this instance); ffmpeg reports its progress there.</summary>
        public event DataReceivedEventHandler ErrorDataReceived;

        /// <summary>Starts the program and blocks until it has exited and its output is read; then the instance is disposed.</summary>
        public void WaitExit()
        {
            lock (process)
            {
                if (disposed)
                {
                    return;
                }
                process.Start();
                running = true;
            }
            try
            {
                process.BeginErrorReadLine();
                process.WaitForExit();
            }
            finally
            {
                lock (process)
                {
                    running = false;
                }
                Dispose();
            }
        }

        /// <summary>Stops the program if it still runs and removes the instance from AllUtils.</summary>
        public void Dispose()
        {
            lock (AllUtils)
            {
                AllUtils.Remove(this);
            }
            lock (process)
            {
                disposed = true;
                if (running)
                {
                    // WaitExit returns once the program is gone and frees the process then.
                    try
                    {
                        process.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // already exited
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        // exiting at this moment
                    }
                    return;
                }
            }
            process.Dispose();
        }
    }
}
