/*
 * Checks the PurgeDB command line without reaching the database. Main is invoked by reflection to
 * check help output and parse-error exit codes. ActionFactory.Create is called on parsed
 * configurations to check which category, action and type combinations it refuses, and with which
 * PurgeDBException.ErrorNumber. It is also checked for the stored procedure and type value it maps
 * to.
 */
using System;
using System.IO;
using Evtenia.PurgeDB;
using Evtenia.PurgeDB.Actions;
using Evtenia.PurgeDB.CommandLine;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// The PurgeDB command line up to its database call: ParameterParser, Main and ActionFactory as Main uses them.
    /// </summary>
    public class PurgeDBTests
    {
        private static int RunMain(params string[] args)
        {
            // Invoking the assembly's entry point returns exactly what Main returns; the cast to
            // int holds only while Main returns int.
            return (int)typeof(ParameterParser).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void HelpPrintsUsageAndExitsZero()
        {
            var output = new StringWriter();
            // Console.Out is swapped for a StringWriter to capture the usage text; finally
            // restores it even when the assertion throws, so later output goes back to the real
            // console.
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, RunMain("-help"));
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.StartsWith("PurgeDB usage:", output.ToString());
        }

        [Theory]
        [InlineData(30, "-category=")]
        [InlineData(30, "-nosuch")]
        [InlineData(31, "-code=x")]
        public void BadCommandLineExitsWithItsErrorNumber(int expected, string argument)
        {
            // An empty category value and an unknown switch both give 30, while a bad -code value
            // gives 31.
            Assert.Equal(expected, RunMain(argument));
        }

        [Theory]
        [InlineData(13, "-category=nosuch", "-historylengthindays=5")]
        [InlineData(14, "-category=computers", "-action=delete", "-historylengthindays=5")]
        [InlineData(19, "-category=alerts")]
        [InlineData(20, "-category=events", "-action=delete", "-historylengthindays=5")]
        [InlineData(20, "-category=alerts", "-action=Delete", "-historylengthindays=30")]
        [InlineData(18, "-category=events", "-type=Printer", "-historylengthindays=5")]
        [InlineData(17, "-category=events", "-code=7", "-historylengthindays=5")]
        [InlineData(32, "-category=auditing", "-historylengthindays=5")]
        public void ActionFactoryRejectsWhatTheMappingForbids(int expected, params string[] args)
        {
            // Every case here parses; the refusal and its number come from ActionFactory.Create
            // alone. For example, alerts with no history length gives 19, and auditing with one
            // gives 32.
            var configuration = new ParameterParser().ParseCommandLine(args);
            var error = Assert.Throws<PurgeDBException>(() => new ActionFactory().Create(configuration));
            Assert.Equal(expected, error.ErrorNumber);
        }

        [Fact]
        public void ActionCarriesTheMappedProcedureAndTypeValue()
        {
            // The upper-case category and lower-case type still map, so the test expects names to
            // be matched regardless of case; devicecontrol must become @Type value 2 on
            // dbo.DeleteEvents.
            var configuration = new ParameterParser().ParseCommandLine(
                new[] { "-category=EVENTS", "-action=delete", "-type=devicecontrol", "-historylengthindays=30" });
            var command = new ActionFactory().Create(configuration).Command;

            Assert.Equal("dbo.DeleteEvents", command.CommandName);
            // The parameter is looked up by name, so the order in which the action adds its
            // parameters does not matter.
            var type = command.Parameters.Find(p => p.ParameterName == "@Type");
            Assert.Equal(2, type.Value);
        }
    }
}
