/*
 * Writes one warning to the Core's log file and reads it back through getEventLog by its position.
 * It checks the fields shown, that every password value in the logged JSON parameter comes back
 * empty at any depth, and that a position past the last entry is answered with hide.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Dorneria.Desktop.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dorneria.Desktop.Tests
{
    public class EventLogTests
    {
        [Fact]
        public void ReadsBackALoggedEntryAndHidesPastTheLast()
        {
            ConcurrentQueue<KeyValuePair<string, string>> queue = new ConcurrentQueue<KeyValuePair<string, string>>();
            string logFile = Path.Combine(Path.GetDirectoryName(typeof(ErrorHandling).Assembly.Location), "logs", "LogFile.txt");

            ErrorHandling.LogInformation(ErrorHandling.Severity.Warning, "EventLogTests.Routine", null,
                new[] { "{\"password\":\"ali\",\"user\":\"alice\",\"confirm\":{\"password\":\"Secret-1\"}}" }, "a & b <note>", true);
            // Counted after the write, the number of LogElement tags is the new entry's position.
            // If the file then holds 7 entries, the request is for "7", and "17" lies past the
            // end.
            int entry = Regex.Matches(File.ReadAllText(logFile), "<LogElement>").Count;

            JArray answer = JArray.Parse(EndpointEngineGate.RequestParser("getEventLog", entry.ToString(), queue));
            Assert.Equal("show", (string)answer[0][0]);
            Assert.Equal("Warn", (string)answer[0][1]);
            Assert.Equal("EventLogTests.Routine", (string)answer[0][3]);
            // The ampersand and angle brackets must come back unchanged from a file made of
            // LogElement tags.
            Assert.Equal("a & b <note>", (string)answer[0][4]);
            Assert.Equal("Parameter 1: {\"password\":\"\",\"user\":\"alice\",\"confirm\":{\"password\":\"\"}}", (string)answer[1][0]);

            answer = JArray.Parse(EndpointEngineGate.RequestParser("getEventLog", (entry + 10).ToString(), queue));
            Assert.Equal("hide", (string)answer[0][0]);
        }
    }
}
