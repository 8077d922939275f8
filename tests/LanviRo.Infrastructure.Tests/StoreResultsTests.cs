/*
 * Checks that store search results parsed from XML take their total from the stats block. For each
 * track they give the title, the explicit flag and whether it can be bought.
 */
using System.IO;
using System.Xml.XPath;
using LanviRo.Infrastructure.Themes;
using Xunit;

namespace LanviRo.Infrastructure.Tests
{
	public class StoreResultsTests
	{
		[Fact]
		public void SearchResultsTellWhichTracksCanBeBought()
		{
			const string xml =
				@"<results>
					<stats><pageNumber>1</pageNumber><pageSize>2</pageSize><totalCount>40</totalCount></stats>
					<result index='1'><track>
						<title>Loud Song [Explicit]</title>
						<meta rel='http://www.amazon.com/dmusic/price'>0.99</meta>
						<meta rel='http://www.amazon.com/dmusic/originalReleaseDate'>20090315</meta>
					</track></result>
					<result index='2'><track>
						<title>Long Suite</title>
						<meta rel='http://www.amazon.com/dmusic/price'></meta>
					</track></result>
				</results>";

			var results = new ThemeManager.SearchResults<ThemeManager.Track>(new XPathDocument(new StringReader(xml)).CreateNavigator());

			// TotalCount comes from stats (40), while Count is the number of results on this page
			// (2).
			Assert.Equal(40, results.TotalCount);
			Assert.Equal(2, results.Count);
			// The [Explicit] suffix is stripped from the title and sets IsExplicit. A price of
			// 0.99 makes the track purchasable.
			Assert.Equal("Loud Song", results[0].Title);
			Assert.True(results[0].IsExplicit);
			Assert.True(results[0].CanPurchase);
			// A track without a price is sold only with its album.
			Assert.True(results[1].IsForAlbumOnly);
			Assert.False(results[1].CanPurchase);
		}
	}
}
