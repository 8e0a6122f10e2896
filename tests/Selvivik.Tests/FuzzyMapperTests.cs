/*
 * Checks that FuzzyMapper proposes the most similar target column for a source name when the score
 * passes the threshold, and that it records one mapping for each source name.
 */
using System.Collections.Generic;
using Selvivik.CommonControls.Model;
using Xunit;

namespace Selvivik.Tests
{
    public class FuzzyMapperTests
    {
        [Fact]
        public void GetMatchedString_ProposesTheClosestTargetColumnAboveTheScore()
        {
            // The second argument is the threshold; the "Order Id" call leaves it at its default.
            // The mappings follow the order of the source list.
            var mapper = new FuzzyMapper(new List<string> { "Customer Name", "Order Id" }, new List<string> { "ORDER_ID", "CUSTOMER_NAME", "AMOUNT" });
            Assert.Equal("CUSTOMER_NAME", mapper.GetMatchedString("Customer Name", 10));
            Assert.Equal("ORDER_ID", mapper.GetMatchedString("Order Id"));
            // A name no target column resembles enough gives no proposal.
            Assert.Equal(string.Empty, mapper.GetMatchedString("Region", 90));
            Assert.Equal(2, mapper.Mappings.Count);
            Assert.Equal("Customer Name", mapper.Mappings[0].Source_ColumnName);
        }
    }
}
