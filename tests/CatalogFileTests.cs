/*
 * Checks that a written catalog loads back unchanged and that a partial, hand-written catalog
 * loads into the full schema. The round-trip test turns each repository into one sorted text and
 * compares the two texts. The partial test loads a catalog of three tables, checks the derived
 * component paths, then moves one of its platforms into a bundle of a new repository. Every file
 * goes to a new folder from TestData, so the tests never write into the shared test data.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Interfaces.Applications.Objects;
using Xunit;

namespace RepositoryController.Tests
{
    /// <summary>
    /// Rules of catalog files: what is written loads again, and a partial file loads into the full schema.
    /// </summary>
    public class CatalogFileTests
    {
        [Fact]
        public void AWrittenCatalog_LoadsWithTheSameContent()
        {
            IRepository repository = TestData.Load();
            // Any field that the write drops or changes shows up as a difference between the two
            // texts, whatever the order of the items.
            Assert.Equal(Describe(repository), Describe(TestData.SaveAndLoad(repository)));
        }

        [Fact]
        public void ACatalogOfSomeTablesWithColumnsInAnyOrder_LoadsIntoTheSchema()
        {
            string strCatalog = Path.Combine(TestData.NewFolder(), "partial.xml");
            // Only CatalogInfo, FileInfo and ReleaseSystem are given, and each row's elements are
            // in an arbitrary order. There is no Bundles table, so the loaded repository must have
            // empty bundles rather than failing.
            File.WriteAllText(strCatalog, "<Catalog>"
                + "<CatalogInfo><baseLocation>/srv/updates</baseLocation><name>Partial</name></CatalogInfo>"
                + "<FileInfo><VendorVersion>2.0</VendorVersion><SubFileLibDir>video</SubFileLibDir><ReleaseID>R400</ReleaseID><FileName>VIDEO_DRV_WIN_2.0.exe</FileName></FileInfo>"
                + "<ReleaseSystem><ModelName>D620 Desktop</ModelName><BrandName>OfficeLine</BrandName><BIOSID>0x0300</BIOSID><ReleaseID>R400</ReleaseID></ReleaseSystem>"
                + "</Catalog>");
            IRepository repository = TestData.Load(strCatalog);

            // Location is the exact path that was loaded.
            Assert.Equal(strCatalog, repository.Location);
            Assert.Empty(repository.Bundles);
            IComponent component = Assert.Single(repository.Components);
            Assert.Equal("2.0", component.Version);
            // FileInfo has no baseLocation, so the catalog's "/srv/updates" is used, then
            // SubFileLibDir "video", then FileName.
            Assert.Equal("/srv/updates/video/VIDEO_DRV_WIN_2.0.exe", component.FullPath);

            IRepository target = null;
            // The platform read from the ReleaseSystem row must keep its BIOSID, BrandName and
            // ModelName when it is added to a bundle of another repository.
            TestData.Controller.CreateEmptyRepository(ref target, "Target");
            IBundle bundle = null;
            TestData.Controller.AddNewWindowsBundle(target, ref bundle);
            TestData.Controller.AddPlatformsToBundle(bundle, new List<IPlatform>(component.Platforms));
            IPlatform platform = Assert.Single(bundle.Platforms);
            Assert.Equal(new[] { "0x0300", "OfficeLine", "D620 Desktop" }, new[] { platform.BiosID, platform.BrandName, platform.ModelName });
        }

        /// <summary>
        /// Builds one line per item, with its fields joined by "|". Within a bundle's line its OS
        /// codes and model names are sorted, and all lines are sorted at the end. Two repositories
        /// therefore give the same text when they hold the same items in any order.
        /// </summary>
        private static string Describe(IRepository repository)
        {
            IEnumerable<string> colLines = repository.Components.Select(component => string.Join("|", component.FileName, component.ShortName, component.Version, component.MD5Hash, component.FullPath))
                .Concat(repository.Bundles.Select(bundle => string.Join("|", bundle.ID, bundle.Name, bundle.Version, bundle.OSType, bundle.Path,
                    string.Join(",", TestData.FileNames(bundle.Components)),
                    string.Join(",", bundle.OperatingSystems.Select(os => os.OSCode).OrderBy(strCode => strCode)),
                    string.Join(",", bundle.Platforms.Select(platform => platform.ModelName).OrderBy(strName => strName)))))
                .Concat(repository.Platforms.Select(platform => string.Join("|", platform.BiosID, platform.BrandName, platform.ModelName)))
                .Concat(repository.OperatingSystems.Select(os => string.Join("|", os.OSCode, os.Vendor, os.Description, os.Version, os.Architecture)))
                .Concat(repository.Devices.Select(device => string.Join("|", device.ID, device.Name, string.Join(",", device.PCIInfo))))
                .Concat(repository.InventoryCollectorEntries.Select(collector => string.Join("|", collector.OSCode, collector.Path, collector.VendorVersion, collector.MD5Hash)));
            return string.Join("\n", colLines.OrderBy(strLine => strLine));
        }
    }
}
