/*
 * Checks four things about a new QueryString. It already starts with hardwareid and
 * applicationid=1, and it percent-escapes added names and values. It writes a null value as empty,
 * and it rejects a key that is already present.
 */
using System;
using Xunit;

namespace LanviRo.Services.Tests
{
	public class QueryStringTests
	{
		[Fact]
		public void StartsWithTheClientIdsAndEscapesWhatIsAdded()
		{
			QueryString qs = new QueryString();
			qs.Add("search term", "a&b=c");
			qs.Add("empty", null);

			Assert.Equal("hardwareid=" + LanviRoClient.MachineId + "&applicationid=1&search%20term=a%26b%3Dc&empty=", qs.ToString());
			Assert.Throws<ArgumentException>(() => qs.Add("applicationid", "2"));
		}
	}
}
