/*
 * Unit tests of CommandsMap.Str2Command, which turns one command line into a command object. The
 * theory feeds it one line per command family and checks the numeric code returned by
 * getCommandMap. The facts check the key/value data returned by getCommandLeft: how pairs are
 * split, how keys are matched, and what comes back for bare lines and null.
 */
using ComunicationProtocol;
using Xunit;

namespace FalconAndroid.Tests
{
    public class CommandsMapTests
    {
        /// <summary>
        /// Each row pairs a line with the Command constant it must map to. Several spellings of one
        /// family share a code, as "DATA USER", "DATA UPDATE USERINFO" and "DATA UPDATE user" all
        /// give DATA_USER. A line of no listed family, such as "SHELL ls", gives Command.UNKNOWN.
        /// </summary>
        [Theory]
        [InlineData("DATA USER PIN=1", Command.DATA_USER)]
        [InlineData("DATA UPDATE USERINFO PIN=1", Command.DATA_USER)]
        [InlineData("DATA UPDATE user PIN=1", Command.DATA_USER)]
        [InlineData("DATA UPDATE extuser PIN=1", Command.DATA_USER)]
        [InlineData("DATA UPDATE userpic PIN=1", Command.DATA_USER)]
        [InlineData("DATA FP PIN=1", Command.DATA_FP)]
        [InlineData("DATA UPDATE FINGERTMP PIN=1", Command.DATA_FP)]
        [InlineData("DATA UPDATE biodata PIN=1", Command.DATA_FP)]
        [InlineData("DATA DEL_USER PIN=1", Command.DEL_USER)]
        [InlineData("DATA DELETE USERINFO PIN=1", Command.DEL_USER)]
        [InlineData("DATA DELETE user PIN=1", Command.DEL_USER)]
        [InlineData("DATA QUERY USERINFO PIN=1", Command.QUERY_USER)]
        [InlineData("DATA QUERY tablename=user", Command.DATA_QUERY_TABLE)]
        [InlineData("DATA UPDATE userauthorize PIN=1", Command.DATA_UPDATE_USERAUTH)]
        [InlineData("DATA UPDATE biophoto PIN=1", Command.DATA_UPDATE_BIOPHOTO)]
        [InlineData("CLEAR LOG", Command.CLEAR_LOG)]
        [InlineData("CLEAR DATA", Command.CLEAR_DATA)]
        [InlineData("CLEAR PHOTO", Command.CLEAR_PHOTO)]
        [InlineData("SET OPTION Delay=30", Command.SET_OPTION)]
        [InlineData("SET OPTIONS Delay=30", Command.SET_OPTIONS)]
        [InlineData("INFO", Command.INFO)]
        [InlineData("CHECK", Command.CHECK)]
        [InlineData("REBOOT", Command.REBOOT)]
        [InlineData("INSERT CLASS=Menu", Command.INSERT)]
        [InlineData("DELETE CLASS=Menu", Command.DELETE)]
        [InlineData("SHELL ls", Command.UNKNOWN)]
        public void EachCommandFamilyMapsToItsCode(string line, int code)
        {
            Assert.Equal(code, CommandsMap.Str2Command(line).getCommandMap());
        }

        [Fact]
        public void TabSeparatedPairsAreReadCaseInsensitivelyAndTemplatesKeepTheirEquals()
        {
            // Fields here are tab-separated. The key written "PIN" must be found as "pin", so key
            // lookup ignores case. The value "QUJD==" must come back whole, so a value is cut from
            // its key only at the first equals sign.
            var data = CommandsMap.Str2Command("DATA UPDATE FINGERTMP PIN=7\tFID=3\tTMP=QUJD==").getCommandLeft();
            Assert.Equal("7", data["pin"]);
            Assert.Equal("3", data["FID"]);
            Assert.Equal("QUJD==", data[Command.TMP]);
        }

        [Fact]
        public void TableQueriesAndOptionListsAreSplitOnCommas()
        {
            // In a table query the pairs are comma-separated instead of tab-separated, so
            // "tablename=user,fielddesc=*" must yield both keys.
            var query = CommandsMap.Str2Command("DATA QUERY tablename=user,fielddesc=*").getCommandLeft();
            Assert.Equal("user", query["tablename"]);
            Assert.Equal("*", query["fielddesc"]);

            var options = CommandsMap.Str2Command("SET OPTIONS Delay=30,TransInterval=2").getCommandLeft();
            // A count of 2 checks that only the two pairs become entries, with nothing added from
            // the "SET OPTIONS" words.
            Assert.Equal(2, options.Count);
            Assert.Equal("2", options["TransInterval"]);
        }

        [Fact]
        public void BareCommandsHaveNoDataAndNullHasNoCommand()
        {
            // A line with no pairs gives null from getCommandLeft rather than an empty dictionary,
            // and a null line gives no command object at all.
            Assert.Null(CommandsMap.Str2Command("CLEAR LOG").getCommandLeft());
            Assert.Null(CommandsMap.Str2Command(null));
        }
    }
}
