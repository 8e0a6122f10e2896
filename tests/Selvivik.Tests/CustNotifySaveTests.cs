/*
 * A whitespace-only name fails validation, and the failure is tied to the Name member alone, with
 * a message mentioning it.
 */
using System.Linq;
using Selvivik.Entities;
using Xunit;

namespace Selvivik.Tests
{
    public class CustNotifySaveTests
    {
        [Fact]
        public void BlankNameFailsOnTheNameField()
        {
            var result = CustomNotifyValidator.ValidateName("   ");

            Assert.Equal(new[] { "Name" }, result.MemberNames.ToArray());
            Assert.Contains("Name", result.ErrorMessage);
        }
    }
}
