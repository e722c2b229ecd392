/*
 * Checks that the audio and display settings requests each answer with an empty string and pass
 * one command to the command shell. The test reads those commands back from the file named by
 * CMD_STANDIN_LOG, polling until both are there, and compares the sorted lines.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dorneria.Desktop.Core;
using Xunit;

namespace Dorneria.Desktop.Tests
{
    public class ControlPanelTests
    {
        [Fact]
        public void ControlPanelsRunThroughTheCommandShell()
        {
            // GetTempFileName creates the file empty, so the first ReadAllLines in the wait loop
            // finds zero lines instead of throwing.
            string shellLog = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("CMD_STANDIN_LOG", shellLog);
            ConcurrentQueue<KeyValuePair<string, string>> queue = new ConcurrentQueue<KeyValuePair<string, string>>();

            Assert.Equal("", EndpointEngineGate.RequestParser("audioSettings", "", queue));
            Assert.Equal("", EndpointEngineGate.RequestParser("displaySettings", "", queue));

            // Polls at most 50 times with 100 ms between, five seconds in all, and stops as soon
            // as both lines are there.
            for (int wait = 0; wait < 50 && File.ReadAllLines(shellLog).Length < 2; wait++)
            {
                Thread.Sleep(100);
            }
            // The shell is not waited on, so the two commands may arrive in either order.
            Assert.Equal(new[] { "/C DisplaySwitch.exe", "/C MMSYS.CPL" }, File.ReadAllLines(shellLog).OrderBy(command => command));
        }
    }
}
