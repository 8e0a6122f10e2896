/*
 * Checks that MarkValueConverter, passed to JsonConvert, reads a Value given as one string, as a
 * mixed array or as null into a string array, with numbers turned into their text.
 */
using Newtonsoft.Json;
using Selvivik.CommonControls.Converter;
using Xunit;

namespace Selvivik.Tests
{
    public class MarkValueConverterTests
    {
        private class Mark
        {
            public string[] Value;
        }

        [Fact]
        public void MarkValue_ReadsOneValueOrAList_AsText()
        {
            var one = JsonConvert.DeserializeObject<Mark[]>("[{\"Value\":\"East\"},{\"Value\":[\"West\",12.5,null]},{\"Value\":null}]", new MarkValueConverter());

            Assert.Equal(new[] { "East" }, one[0].Value);
            Assert.Equal(new[] { "West", "12.5", null }, one[1].Value);
            Assert.Null(one[2].Value);
        }
    }
}
