/*
 * Checks that CaltaTorDefinition.Init writes the default port 5712 into a store with no options
 * and leaves stored options unchanged.
 */
using VideoOS.Platform;
using Xunit;

namespace CaltaTor.Tests
{
    public class DefinitionTests
    {
        private static string SavedOptions(string path)
        {
            // Reloading from the file makes the assertion see what was written to disk.
            Configuration.Instance.Load(path);
            return Configuration.Instance.GetOptionsConfiguration(CaltaTorDefinition.CaltaTorId, true).OuterXml;
        }

        [Fact]
        public void InitSavesTheDefaultPortOnlyWhereNoOptionsAreStored()
        {
            string path = Store.Load(Store.Groups);
            new CaltaTorDefinition().Init();
            Assert.Equal("<landanix><port>5712</port></landanix>", SavedOptions(path));

            path = Store.Load(Store.Groups + Store.Options("<port>6000</port>"));
            new CaltaTorDefinition().Init();
            Assert.Equal("<landanix><port>6000</port></landanix>", SavedOptions(path));
        }
    }
}
