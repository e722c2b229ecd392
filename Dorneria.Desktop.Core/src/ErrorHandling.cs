/*
 * Writes structured log records through NLog and reads them back from the log file for display.
 * LogInformation builds one XML fragment per call with the identifier, escaped notes, an encoded
 * stack trace, nested exception messages and optional parameters. It counts calls per identifier
 * in a process-wide dictionary and waits before logging once an identifier repeats often enough.
 * ApplySeverityGeneralProtocol then maps the severity onto an NLog level. GetLogItem loads the log
 * file as one XML document and pulls one entry's fields into three string lists, using the element
 * names that LogInformation produces.
 */
using NLog;
using System;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

using Dorneria.Desktop.Core.Declarations;

namespace Dorneria.Desktop.Core
{
    public class ErrorHandling
    {
        /// <summary>
        /// Counts LogInformation calls per identifier for the life of the process, at every
        /// severity and not only on errors. Nothing in this class removes entries, so delays follow
        /// the total number of calls.
        /// </summary>
        private static ConcurrentDictionary<String, int> sessionErrorStatistics = new ConcurrentDictionary<String, int>();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The values are call-count thresholds that SetLikelihood compares against, not weights.
        /// </summary>
        public enum Likelihood
        {
            Rare = 0,
            Random = 5,
            Frequent = 20,
            Persistent = 50
        }

        public enum Severity
        {
            Trace = 0,
            Debug = 1,
            Info = 2,
            Warning = 3,
            Error = 4,
            Critical = 5
        }

        public static void LogInformation(Severity severity,
                                          String identifier,
                                          Exception rawThrownException = null,
                                          String[] parameters = null,
                                          String notes = null,
                                          bool checkJSON = false)
        {
            // The identifier is concatenated without XML escaping, so it must not contain markup
            // characters for GetLogItem to parse the log later; notes are escaped.
            String exceptionInformation =
            "<Exception>" +
                "<RoutineId>" + identifier + "</RoutineId>" +
                "<Notes>" + System.Security.SecurityElement.Escape(notes) + "</Notes>";

            // Without an exception, the record holds only the identifier, notes and parameters.
            if (rawThrownException != null)
            {
                // XmlConvert.EncodeName replaces characters not allowed in XML names with _xHHHH_
                // sequences (a space becomes _x0020_), so the log and GetLogItem show the trace in
                // that encoded form.
                exceptionInformation += "<StackTrace>" + XmlConvert.EncodeName(rawThrownException.StackTrace) + "</StackTrace>" + recursiveExceptionExplorer(rawThrownException);
            }

            if (parameters != null)
            {
                if (checkJSON)
                {
                    // Overwrites the caller's array elements in place, so the caller's own array
                    // is redacted after this call as well.
                    for (int p = 0; p < parameters.Length; p++)
                    {
                        parameters[p] = JSONPasswordProtect(parameters[p]);
                    }
                }

                // XElement escapes each parameter's text, so raw JSON parameters cannot break the
                // record's markup.
                XElement parametersInformation = new XElement("Parameters",
                                                 from parameter in parameters
                                                 select new XElement("parameter", parameter) );

                exceptionInformation += parametersInformation.ToString();
            }

            exceptionInformation += "</Exception>";

            // Holds the count before this call: 0 on the first call for an identifier, 5 on the
            // sixth.
            int errorOccurrences = 0;
            if (sessionErrorStatistics.ContainsKey(identifier))
            {
                errorOccurrences = sessionErrorStatistics[identifier];
                sessionErrorStatistics[identifier] = errorOccurrences + 1;
            }
            else
            {
                // The first call stores 1 but still uses 0 above, so it is logged without delay.
                sessionErrorStatistics.TryAdd(identifier, 1);
            }

            Likelihood exceptionLikelihood = SetLikelihood(errorOccurrences);

            switch (exceptionLikelihood)
            {
                case Likelihood.Rare:
                    ApplySeverityGeneralProtocol(severity, exceptionInformation);
                    break;
                case Likelihood.Random:
                    // The wait grows with the count: 5 previous calls sleep 2.5 s, and 19 previous
                    // calls sleep 9.5 s.
                    System.Threading.Thread.Sleep(errorOccurrences * 500);
                    ApplySeverityGeneralProtocol(severity, exceptionInformation);
                    break;
                case Likelihood.Frequent:
                    // From the 20th repeat it blocks a flat 10 s per call.
                    System.Threading.Thread.Sleep(10000);
                    ApplySeverityGeneralProtocol(severity, exceptionInformation);
                    break;
                // From the 51st call on, the delay stops and the record is logged immediately.
                case Likelihood.Persistent:
                    ApplySeverityGeneralProtocol(severity, exceptionInformation);
                    break;
            }
        }

        /// <summary>
        /// Nests each inner exception inside its outer one. Outer message A with inner message B
        /// gives
        /// &lt;ExceptionMessage&gt;A&lt;ExceptionMessage&gt;B&lt;/ExceptionMessage&gt;&lt;/ExceptionMessage&gt;,
        /// which GetLogItem later lists as "AB" and then "B".
        /// </summary>
        private static String recursiveExceptionExplorer(Exception ex)
        {
            String result = "";
            if (ex.InnerException != null)
                result = recursiveExceptionExplorer(ex.InnerException);

            return "<ExceptionMessage>" + XmlConvert.EncodeName(ex.Message) + result + "</ExceptionMessage>";
        }

        /// <summary>
        /// Critical maps to NLog's Fatal. Whether a record is actually written depends on the NLog
        /// rules configured for this logger.
        /// </summary>
        private static void ApplySeverityGeneralProtocol(Severity severity, String exceptionInformation)
        {
            switch (severity)
            {
                case Severity.Trace:
                    logger.Log(LogLevel.Trace, exceptionInformation);
                    break;
                case Severity.Debug:
                    logger.Log(LogLevel.Debug, exceptionInformation);
                    break;
                case Severity.Info:
                    logger.Log(LogLevel.Info, exceptionInformation);
                    break;
                case Severity.Warning:
                    logger.Log(LogLevel.Warn, exceptionInformation);
                    break;
                case Severity.Error:
                    logger.Log(LogLevel.Error, exceptionInformation);
                    break;
                case Severity.Critical:
                    logger.Log(LogLevel.Fatal, exceptionInformation);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Ranges by previous call count: 0 to 4 is Rare, 5 to 19 is Random, 20 to 49 is Frequent,
        /// and 50 or more is Persistent. A negative count would fall into Rare.
        /// </summary>
        private static Likelihood SetLikelihood(int occurrences)
        {
            // Likelihood definition stage as open matter, to make it equally significant to all kind of exceptions
            // this gradual rising scale helps us to treat with exceptions as much fast as possible.
            if (occurrences < (int)Likelihood.Random)
                return Likelihood.Rare;
            else if (occurrences >= (int)Likelihood.Random && occurrences < (int)Likelihood.Frequent)
                return Likelihood.Random;
            else if (occurrences >= (int)Likelihood.Frequent && occurrences < (int)Likelihood.Persistent)
                return Likelihood.Frequent;
            else
                return Likelihood.Persistent;
        }

        /// <summary>
        /// Only a value written after a lowercase "password":" key, with no space after the colon,
        /// is matched, and only when it ends just before a quote followed by a comma or a closing
        /// brace. A value containing characters outside the pattern's class is left unchanged.
        /// </summary>
        private static String JSONPasswordProtect(String rawJSON)
        {
            String protectedJSON = rawJSON;

            // in processing JSON files we must remove the password restrictions
            Regex regexRemovePassword = new Regex("(?<=\"password\":\")[a-zA-Z0-9,\\.:;!?-~\\-\\$\\^\\{\\}\\[\\]\\(\\)\\|\\*\\+\\?\\\\]+(?= ?\",|\"})");

            // Every password value is blanked where it stands; the same text elsewhere is kept.
            Match foundMatch = regexRemovePassword.Match(rawJSON);
            if (foundMatch.Success)
            {
                // Replace blanks every match in the text, not only the first one found.
                protectedJSON = regexRemovePassword.Replace(rawJSON, "");
            }

            return protectedJSON;
        }

        // Here we read the log file and return listLog items based on a parameter which represent the element number we need to retrieve.
        public static List<List<String>> GetLogItem(int itemNumber)
        {
            // Index 0 of the result holds show or hide, severity, timestamp, routine id, notes and
            // stack trace. Index 1 holds the numbered parameters, and index 2 holds the numbered
            // exception messages.
            List<String> mainLog = new List<String>();
            List<String> parameterLog = new List<String>();
            List<String> messageLog = new List<String>();
            List<List<String>> logData = new List<List<String>>(){ mainLog, parameterLog, messageLog };

            // Reads logs\LogFile.txt beside the executing assembly; a missing file throws, and the
            // caller handles the exception.
            String logContent = System.IO.File.ReadAllText(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\logs\\LogFile.txt");

            XmlDocument logDocument = new XmlDocument();
            // With no resolver, external references in the log text are not fetched while parsing.
            logDocument.XmlResolver = null;
            // Log entries are written as consecutive top-level fragments, so wrapping them in one
            // Root element makes the file a single parseable document.
            logDocument.LoadXml("<?xml version=\"1.0\"?><Root>" + logContent + "</Root>");

            // ...we search the specific number of LogElement and bring the values...
            if (logDocument.SelectNodes("/Root/LogElement").Count <= itemNumber)
            {
                // An index at or past the last entry is clamped to the last one and marked hide.
                // With 3 entries, a request for 5 or 3 returns entry 3 with hide, while 2 returns
                // entry 2 with show. With an empty log the index becomes 0 and every field comes
                // back empty.
                itemNumber = logDocument.SelectNodes("/Root/LogElement").Count;
                mainLog.Add("hide");
            }
            else
            {
                mainLog.Add("show");
            }

            // Return first information of severity and timestam for the selected log element.
            XmlNode node = logDocument.SelectSingleNode("/Root/LogElement[" + itemNumber + "]/Severity");

            // XPath positions are 1-based, so an index of 0 matches nothing and yields empty
            // fields.
            if (node != null)
                mainLog.Add(node.InnerText);
            else mainLog.Add("");

            node = logDocument.SelectSingleNode("/Root/LogElement[" + itemNumber + "]/Timestamp");
            if (node != null)
                mainLog.Add(node.InnerText);
            else mainLog.Add("");

            // Return second information which is the log identifier.
            node = logDocument.SelectSingleNode("/Root/LogElement[" + itemNumber + "]/Detail/Exception/RoutineId");
            // Unlike the other fields, a missing routine id adds nothing, so the notes and stack
            // trace shift one position earlier in the list.
            if (node != null)
                mainLog.Add(node.InnerText);

            // Return third information which is the notes log element.
            node = logDocument.SelectSingleNode("/Root/LogElement[" + itemNumber + "]/Detail/Exception/Notes");
            if (node != null)
                mainLog.Add(node.InnerText);
            else mainLog.Add("");

            // Return recursive information which is the stack trace for the selected log element.
            node = logDocument.SelectSingleNode("/Root/LogElement[" + itemNumber + "]/Detail/Exception/StackTrace");
            if (node != null)
                mainLog.Add(node.InnerText);
            else mainLog.Add("");

            // Return more recursive information which is the parameters for the selected log element.
            XmlNodeList parameterListElements = logDocument.SelectNodes("/Root/LogElement[" + itemNumber + "]/Detail/Exception/Parameters//parameter");
            // Numbering starts at 1 for display and restarts at 1 for the messages below.
            int parameterCounter = 1;
            foreach (XmlNode detailParameter in parameterListElements)
            {
                parameterLog.Add("Parameter " + parameterCounter + ": " + detailParameter.InnerText);
                parameterCounter++;
            }

            // Return third recursive information which is the exception message log element.
            XmlNodeList messageListElements = logDocument.SelectNodes("/Root/LogElement[" + itemNumber + "]/Detail/Exception//ExceptionMessage");
            // The // path also finds nested inner messages, and each outer node's InnerText
            // includes its inner messages' text.
            parameterCounter = 1;
            foreach (XmlNode exceptionMessage in messageListElements)
            {
                messageLog.Add("Message " + parameterCounter + ": " + exceptionMessage.InnerText);
                parameterCounter++;
            }

            return logData;
        }
    }
}
