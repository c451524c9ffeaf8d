/*
 * Builds camera lists from small stores and compares each entry, written as its ordinal, a space
 * and the item's name.
 */
using System.Linq;
using System.Text.RegularExpressions;
using VideoOS.Platform;
using VideoViewer;
using Xunit;

namespace CaltaTor.Tests
{
    public class ItemListTests
    {
        private static string[] Entries(CMilestoneItemList list)
        {
            return list.Select(o => o.nOrdinalId + " " + o.item.Name).ToArray();
        }

        [Fact]
        public void FilterPutsNumberedNamesFirstThenNumbersTheOthers()
        {
            Store.Load("<Item Name='Cameras' Kind='Camera' Folder='UserDefined'>" +
                "<Item Name='Gate' Kind='Camera' Folder='No'/><Item Name='Cam 2' Kind='Camera' Folder='No'/>" +
                "<Item Name='Door' Kind='Camera' Folder='No'/><Item Name='Cam 1' Kind='Camera' Folder='No'/></Item>");
            // Group 1 of the pattern captures the number in "Cam n", so "Cam 1" and "Cam 2" are
            // expected to take 1 and 2. Door and Gate, which have no number, are expected to take
            // the next numbers, 3 and 4, in name order, although the store lists Gate first.
            CMilestoneItemList list = new CMilestoneItemList(Kind.Camera, new Regex(@"^(?:Cam (\d+)|.+)$"));
            Assert.Equal(new[] { "1 Cam 1", "2 Cam 2", "3 Door", "4 Gate" }, Entries(list));
            Assert.True(list.Remove(list.GetItem(3)));
        }

        [Fact]
        public void UnfilteredKeepsEveryCameraOfANumberedFolder()
        {
            Store.Load("<Item Name='Cameras' Kind='Camera' Folder='UserDefined'><Item Name='12' Kind='Camera' Folder='UserDefined'>" +
                "<Item Name='B' Kind='Camera' Folder='No'/><Item Name='A' Kind='Camera' Folder='No'/></Item></Item>");
            // With no filter, both cameras inside the folder named "12" are expected to take 12 as
            // their ordinal and to come in name order.
            Assert.Equal(new[] { "12 A", "12 B" }, Entries(new CMilestoneItemList(Kind.Camera)));
        }
    }
}
