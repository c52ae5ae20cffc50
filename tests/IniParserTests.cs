/*
 * Tests how IniParser turns an argument array into switch values: a switch token built from
 * S(2559) may carry its value inline or take the next bare token, bare tokens after a value are
 * appended to it, a repeated switch keeps its first value, and a switch with no value gets
 * S(2627).
 */
using Xunit;

namespace InstalledPrograms.Tests
{
    /// <summary>
    /// Arguments are composed from the ids IniParser reads: the switch pattern 2559, the append
    /// separator 2624 and the default value 2627.
    /// </summary>
    public class IniParserTests
    {
        private static string S(int id)
        {
            return StringResources.GetString(id);
        }

        [Fact]
        public void InlineValue_IsStoredUnderTheSwitchMatchedCaseInsensitively()
        {
            // The token reads marker, name, marker, value, so the value is inline; a name that
            // never appeared gives null rather than an exception.
            IniParser Parser = new IniParser(new[] { S(2559) + "key" + S(2559) + "value" });

            Assert.Equal("value", Parser["key"]);
            Assert.Equal("value", Parser["KEY"]);
            Assert.Null(Parser["other"]);
        }

        [Fact]
        public void RepeatedSwitch_KeepsTheFirstValue()
        {
            IniParser Parser = new IniParser(new[]
            {
                S(2559) + "key" + S(2559) + "first", S(2559) + "key" + S(2559) + "second"
            });

            Assert.Equal("first", Parser["key"]);
        }

        [Fact]
        public void BareValue_IsAppendedToThePreviousSwitchsValue()
        {
            // Here "more" follows a switch that already has a value, so it is joined to it:
            // "value" + S(2624) + "more".
            IniParser Parser = new IniParser(new[] { S(2559) + "key" + S(2559) + "value", "more" });

            Assert.Equal("value" + S(2624) + "more", Parser["key"]);
        }

        [Fact]
        public void BareValue_AfterASwitchAlone_IsThatSwitchsValue()
        {
            // "key" stands alone, so the following bare "value" becomes its value; "flag" is the
            // last token with nothing after it, so it gets the default.
            IniParser Parser = new IniParser(new[] { S(2559) + "key", "value", S(2559) + "flag" });

            Assert.Equal("value", Parser["key"]);
            Assert.Equal(S(2627), Parser["flag"]);
        }

        [Fact]
        public void BareSwitch_GetsTheDefaultValue()
        {
            IniParser Parser = new IniParser(new[] { S(2559) + "flag", S(2559) + "key" + S(2559) + "value" });

            Assert.Equal(S(2627), Parser["flag"]);
            Assert.Equal("value", Parser["key"]);
        }
    }
}
