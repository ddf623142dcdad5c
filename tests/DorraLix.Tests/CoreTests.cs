/*
 * Tests the logger's two log files, the ini key reader, writer and deleter, numbered text-file
 * saving, the row-select parameter dictionary built from a DataTable, and the activation dialog's
 * result. xUnit builds a new instance of the class for each test, so the constructor's call to
 * JobTests.NewWorkFolder runs before every test. The tests then read and write files by bare
 * names, which resolve against the current directory. The swf alias reaches the Windows Forms
 * types as Forms.
 */
extern alias swf;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;
using Forms = swf::System.Windows.Forms;

namespace DorraLix.Tests
{
    /// <summary>
    /// Logger, the ini readers and writers, row-select parameters and the licence
    /// dialog's rule: the parts that need neither the browser nor the service.
    /// </summary>
    public class CoreTests
    {
        public CoreTests()
        {
            JobTests.NewWorkFolder();
        }

        [Fact]
        public void LoggerWritesEveryLevelToTempLogAndOnlyThoseAtTheThresholdToLog()
        {
            // With a Warning threshold, Trace and Information reach only tempLog.txt, while
            // Warning reaches both files.
            Logger logger = new Logger(LoggingEventLevel.Warning);
            logger.Log("src", LoggingEventLevel.Trace, "trace text");
            logger.Log("src", LoggingEventLevel.Information, "info text");
            logger.Log("src", LoggingEventLevel.Warning, "warning text");
            // ConfidentialError is written to tempLog.txt under the Error! label but must stay out
            // of Log.txt, even though it is above the threshold; None is written to neither file.
            logger.Log("src", LoggingEventLevel.ConfidentialError, "secret text");
            logger.Log("src", LoggingEventLevel.None, "nothing");

            string temp = File.ReadAllText("tempLog.txt");
            string log = File.ReadAllText("Log.txt");
            // Each entry is the level label with a trailing "!", a tab, the source, a tab, then
            // the text.
            Assert.Contains("Trace!\tsrc\ttrace text", temp);
            Assert.Contains("info text", temp);
            Assert.Contains("Error!\tsrc\tsecret text", temp);
            Assert.DoesNotContain("nothing", temp);
            Assert.Contains("Warning!\tsrc\twarning text", log);
            Assert.DoesNotContain("info text", log);
            Assert.DoesNotContain("trace text", log);
            Assert.DoesNotContain("secret text", log);
        }

        [Fact]
        public void IniKeysAreWrittenReadAndDeleted()
        {
            string value;
            // The ini file does not exist yet, so the read reports FileNotFound; value is not
            // checked here.
            Assert.Equal(ReturnCode.FileNotFound, FileManager.GetValueByKey("DorraLix.ini", "[Settings]", "ExtraTime", out value));

            File.WriteAllLines("DorraLix.ini", new[] { "; comment", "[Settings]", "ExtraTime=5", "[Other]", "Key=1" });
            Assert.Equal(ReturnCode.Success, FileManager.GetValueByKey("DorraLix.ini", "[Settings]", "ExtraTime", out value));
            Assert.Equal("5", value);
            // Key exists only under [Other], so a lookup in [Settings] must stop at the next
            // section header and report KeyNotFound.
            Assert.Equal(ReturnCode.KeyNotFound, FileManager.GetValueByKey("DorraLix.ini", "[Settings]", "Key", out value));
            Assert.Equal(ReturnCode.SectionNotFound, FileManager.GetValueByKey("DorraLix.ini", "[None]", "Key", out value));

            // The first write overwrites an existing key; the second adds a new key to [Other],
            // the last section.
            Assert.Equal(ReturnCode.Success, FileManager.WriteKeyValuePair("DorraLix.ini", "[Settings]", "ExtraTime", "7"));
            Assert.Equal(ReturnCode.Success, FileManager.WriteKeyValuePair("DorraLix.ini", "[Other]", "New", "x"));
            FileManager.GetValueByKey("DorraLix.ini", "[Settings]", "ExtraTime", out value);
            Assert.Equal("7", value);
            FileManager.GetValueByKey("DorraLix.ini", "[Other]", "New", out value);
            Assert.Equal("x", value);

            Assert.Equal(ReturnCode.Success, FileManager.DeleteKey("DorraLix.ini", "[Settings]", "ExtraTime"));
            Assert.Equal(ReturnCode.KeyNotFound, FileManager.GetValueByKey("DorraLix.ini", "[Settings]", "ExtraTime", out value));
            // Deleting a key that is already gone reports KeyNotFound rather than Success.
            Assert.Equal(ReturnCode.KeyNotFound, FileManager.DeleteKey("DorraLix.ini", "[Settings]", "ExtraTime"));
            FileManager.GetValueByKey("DorraLix.ini", "[Other]", "Key", out value);
            Assert.Equal("1", value);

            // The same line in an earlier section stays.
            File.WriteAllLines("DorraLix.ini", new[] { "[Other]", "ExtraTime=5", "[Settings]", "ExtraTime=5" });
            Assert.Equal(ReturnCode.Success, FileManager.DeleteKey("DorraLix.ini", "[Settings]", "ExtraTime"));
            // Only the line under [Settings] is removed; its section header and the identical line
            // under [Other] remain.
            Assert.Equal(new[] { "[Other]", "ExtraTime=5", "[Settings]" }, File.ReadAllLines("DorraLix.ini"));
        }

        [Fact]
        public void SavedTextFilesAreNumberedOnFromTheHighestEvenInAFolderNamedLikeThem()
        {
            // The working folder is itself named with the same temp- prefix as the saved files,
            // and numbering must not be thrown off by that folder.
            Environment.CurrentDirectory = Directory.CreateDirectory("temp-folder").FullName;
            Logger logger = new Logger(LoggingEventLevel.Information);

            // Successive saves give temp-00.txt, temp-01.txt, then temp-02.txt, two digits each,
            // and each file holds the saved text.
            Assert.Equal("temp-00.txt", logger.SaveToTextFile("a", false));
            Assert.Equal("temp-01.txt", logger.SaveToTextFile("b", false));
            Assert.Equal("temp-02.txt", logger.SaveToTextFile("c", false));
            Assert.Equal("a", File.ReadAllText("temp-00.txt"));
        }

        [Fact]
        public void RowSelectParametersComeFromTheTableAndTheFirstDefiningPairIsFound()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Parameter_Type", typeof(string));
            table.Columns.Add("Parameter_value", typeof(string));
            table.Columns.Add("Parameter_Action", typeof(int));
            table.Columns.Add("Defines_a_Data_Row", typeof(int));
            // The -1 action maps to Ignore; rows with Defines_a_Data_Row set to 1 are the
            // candidates for the defining pair.
            table.Rows.Add("default", "", -1, 0);
            table.Rows.Add("className", "row", 1, 1);
            table.Rows.Add("id", "x", 2, 1);

            RowSelectParametersDictionary parameters = new RowSelectParametersDictionary(table);
            RowSelectParameter rsp = null;
            string key = null;
            // GetRowDefiningPair fills both refs with the first defining row in table order, here
            // className with value "row", although id is also marked.
            parameters.GetRowDefiningPair(ref rsp, ref key);

            Assert.Equal(3, parameters.Count);
            Assert.Equal(RowSelectParameterActionType.Ignore, parameters["default"].Action);
            Assert.Equal("className", key);
            Assert.Equal("row", rsp.Value);

            // A second id row repeats a Parameter_Type, so building the dictionary throws
            // ArgumentException.
            table.Rows.Add("id", "y", 0, 0);
            Assert.Throws<ArgumentException>(() => new RowSelectParametersDictionary(table));
        }

        /// <summary>
        /// Only status 1 with a positive day count lets Cancel give OK; a negative day count or
        /// status 0 gives Abort.
        /// </summary>
        [Theory]
        [InlineData(1, 5, Forms.DialogResult.OK)]
        [InlineData(1, -1, Forms.DialogResult.Abort)]
        [InlineData(0, 5, Forms.DialogResult.Abort)]
        public void FormActivationIsMandatoryUnlessTheLicenceIsValidAndCancelThenGivesOK(int status, int days, Forms.DialogResult expected)
        {
            Logger logger = new Logger(LoggingEventLevel.Information);
            using (FormActivation form = new FormActivation(days, 7, Guid.NewGuid(), "", status, logger, null))
            {
                Forms.Button cancel = (Forms.Button)form.Controls.Find("btnCancel", true)[0];
                // Mono closes a modal form as soon as a button sets its DialogResult, before the
                // button's Click handlers run; .NET closes it after them. Keep .NET's order.
                cancel.DialogResult = Forms.DialogResult.None;
                // Clicking Cancel then closing from Shown lets ShowDialog return with no user,
                // yielding whatever result the Cancel handler set.
                form.Shown += delegate { cancel.PerformClick(); form.Close(); };
                Assert.Equal(expected, form.ShowDialog());
            }
        }
    }
}
