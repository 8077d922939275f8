/*
 * Checks two parsers. ListOfRanges reads a comma list of ranges and single values, and an unparsed
 * list holds nothing. UncParser reads vendor and product from a USB storage device path and leaves
 * both null for a volume path.
 */
using Solbenex.Components.Device;
using Xunit;

namespace Solbenex.Components.Device.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ListOfRangesHoldsRangesAndSingleValues()
        {
            // "8000:22050" is read as a range and "44100" as a single value, each bound parsed by
            // int.Parse, so 16000 is contained through the range.
            ListOfRanges<int> rates = ListOfRanges<int>.Parse("8000:22050,44100", int.Parse);

            Assert.True(rates.Contains(16000));
            Assert.True(rates.Contains(44100));
            // 32000 lies between 22050 and 44100, so it is in neither entry.
            Assert.False(rates.Contains(32000));
            Assert.True(rates.IsArray());
            // Only the lower bound of each range is listed.
            Assert.Equal(new[] { 8000, 44100 }, rates.ToArray());
        }

        [Fact]
        public void UnparsedListOfRangesContainsNothing()
        {
            // A list made by the constructor alone has no entries, so not even 0 is contained.
            ListOfRanges<int> none = new ListOfRanges<int>();

            Assert.Equal(0, none.Count);
            Assert.False(none.Contains(0));
        }

        [Fact]
        public void UncParserReadsVendorAndProductOfAUsbStorPath()
        {
            string vendor, product;
            UncParser.Parse(@"_??_USBSTOR#Disk&Ven_Kingston&Prod_Kingston_DataTraveler&Rev_1.00#00146384F1D0A021&0#{53f56307-b6bf-11d0-94f2-00a0c91efb8b}",
                out vendor, out product);

            Assert.Equal("Kingston", vendor);
            // The repeated vendor name is taken off the product.
            Assert.Equal("DataTraveler", product);
        }

        [Fact]
        public void UncParserLeavesOtherPathsUnread()
        {
            string vendor, product;
            // A volume path has no Ven_ and Prod_ parts, so both outputs are left null.
            UncParser.Parse(@"\\?\Volume{785f6c19-feee-11de-bb63-001018f6e548}\", out vendor, out product);

            Assert.Null(vendor);
            Assert.Null(product);
        }
    }
}
