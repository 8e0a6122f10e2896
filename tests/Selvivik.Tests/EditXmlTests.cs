/*
 * Checks that EditXmlText renames repeated sibling elements: each later copy takes the previous
 * copy's name plus "1".
 */
using Selvivik.TestPlans.ViewModel;
using Xunit;

namespace Selvivik.Tests
{
    public class EditXmlTests
    {
        [Fact]
        public void EditXmlText_GivesEachRepeatedSiblingItsOwnName()
        {
            string xml = new EditXml().EditXmlText("<r><p><a/><a/><a/></p></r>");
            Assert.Equal("<r><p><a /><a1 /><a11 /></p></r>", xml);
        }
    }
}
