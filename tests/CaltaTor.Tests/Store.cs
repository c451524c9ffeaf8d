/*
 * Builds configuration XML for tests and loads it through Configuration.Instance from a temporary
 * file; test parallelization is disabled for the whole assembly. Callers combine Groups and
 * Options text and pass it to Load.
 */
using System.IO;
using VideoOS.Platform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CaltaTor.Tests
{
    /// <summary>Writes a small configuration store to a new file and loads it, as the host does at start.</summary>
    internal static class Store
    {
        /// <summary>
        /// A view folder tree Site, Entrance, Quad, where Quad carries four space-separated Layout
        /// entries, plus a ReadOnly Shared folder and a Window item.
        /// </summary>
        public const string Groups =
            "<Item Name='Site' Kind='View' Folder='UserDefined'><Item Name='Entrance' Kind='View' Folder='UserDefined'>" +
            "<Item Name='Quad' Kind='View' Folder='No' Layout='0,0,1,1 1,0,1,1 0,1,1,1 1,1,1,1'/></Item></Item>" +
            "<Item Name='Private' Kind='View' Folder='UserDefined'/>" +
            "<Item Name='Shared' Kind='View' Folder='UserDefined'><Property Key='ReadOnly' Value='true'/></Item>" +
            "<Item Name='Main window' Kind='Window' Folder='No'/>";

        public static string Options(string landanix)
        {
            // The landanix text is inserted unescaped, so it must already be valid XML content.
            return "<Options Id='" + CaltaTorDefinition.CaltaTorId + "' Private='True'><landanix>" + landanix + "</landanix></Options>";
        }

        public static string Load(string items)
        {
            // The temporary file is not deleted here; the returned path lets the caller remove it.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<Configuration>" + items + "</Configuration>");
            Configuration.Instance.Load(path);
            return path;
        }
    }
}
