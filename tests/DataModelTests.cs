/*
 * Tests the controller's search, latest-version choice and imports, and the equality of devices,
 * platforms and OSes. Each test loads the shared test catalog through TestData. Some tests first
 * edit a copy of the catalog's text, so one field differs from the original.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Interfaces.Applications.Objects;
using Xunit;

namespace RepositoryController.Tests
{
    /// <summary>
    /// Rules of the catalog's data model: search matching, version order and imports.
    /// </summary>
    public class DataModelTests
    {
        [Fact]
        public void Search_MatchesTheTextInTheColumnsItNamesOnly()
        {
            IRepository repository = TestData.Load();
            List<IComponent> lstResults = null;
            // An UrgencyDescription search for "network" finds nothing.
            TestData.Controller.SearchRepositoryForComponents(TestData.Search(eSearchCriteria.UrgencyDescription, "network"), repository, ref lstResults);
            Assert.Empty(lstResults);
            // A Basic search for a component's exact MD5 hash must find nothing, so the hash is
            // not among the columns a Basic search reads.
            TestData.Controller.SearchRepositoryForComponents(TestData.Search(eSearchCriteria.Basic, TestData.Component(repository, "VIDEO_DRV_WIN_2.0.exe").MD5Hash), repository, ref lstResults);
            Assert.Empty(lstResults);
            // The mixed case of "vIdEo" shows that matching ignores case.
            TestData.Controller.SearchRepositoryForComponents(TestData.Search(eSearchCriteria.Basic, "vIdEo"), repository, ref lstResults);
            Assert.Equal(new[] { "VIDEO_DRV_WIN_2.0.exe" }, TestData.FileNames(lstResults));
        }

        /// <summary>
        /// Each case edits R101's file type code, the 1.10.0 version and the 2026-03-01 promo date.
        /// In the first case "1.10.0" wins over "1.9.2" because 10 &gt; 9 as numbers, although
        /// "1.1" sorts before "1.9" as text. In the second case both versions are 1.9.2, so the
        /// date decides. File names are not edited, so the winner is still named 1.10.0. In the
        /// third case the file type codes differ, and both files are returned.
        /// </summary>
        [Theory]
        [InlineData("1.10.0", "2025-01-01", "WUP", "NIC_DRV_WIN_1.10.0.exe")]
        [InlineData("1.9.2", "2026-03-01", "WUP", "NIC_DRV_WIN_1.10.0.exe")]
        [InlineData("1.0", "2025-01-01", "LUP", "NIC_DRV_WIN_1.10.0.exe NIC_DRV_WIN_1.9.2.exe")]
        public void LatestVersions_ComparesVersionPartsAsNumbersThenDates(string strVersion, string strDate, string strFileTypeCode, string strExpected)
        {
            string strFolder = TestData.CopyOfData();
            string strCatalog = Path.Combine(strFolder, "catalog.xml");
            string strText = File.ReadAllText(strCatalog);
            // Group 1 keeps the ReleaseID element and the FileTypeCode opening tag, so only the
            // code text is replaced; "WUP" leaves the file unchanged.
            strText = Regex.Replace(strText, @"(<ReleaseID>R101</ReleaseID>\s*<FileTypeCode>)WUP", "${1}" + strFileTypeCode);
            strText = strText.Replace("<VendorVersion>1.10.0</VendorVersion>", "<VendorVersion>" + strVersion + "</VendorVersion>")
                .Replace("<ExternalPromoDate>2026-03-01</ExternalPromoDate>", "<ExternalPromoDate>" + strDate + "</ExternalPromoDate>");
            File.WriteAllText(strCatalog, strText);

            IRepository repository = TestData.Load(strCatalog);
            List<IComponent> lstResults = null;
            TestData.Controller.LatestVersions(new List<IComponent>(repository.Components), ref lstResults);
            // Only the NIC_DRV names are compared, so the other components' results don't affect
            // the case.
            Assert.Equal(strExpected, string.Join(" ", TestData.FileNames(lstResults).Where(strName => strName.StartsWith("NIC_DRV"))));
        }

        [Fact]
        public void Imports_AddNoSecondRowForDevicesOSesAndPlatformsAlreadyHeld()
        {
            IRepository source = TestData.Load();
            IRepository target = TestData.Load();
            // The component is removed first, so the later import adds a component the target
            // lacks.
            TestData.Controller.RemoveComponentFromRepository(TestData.Component(target, "NIC_DRV_WIN_1.10.0.exe"), target);
            int iPlatforms = target.Platforms.Count;
            int iOperatingSystems = target.OperatingSystems.Count;

            Assert.Equal(eStatus.Success, TestData.Controller.AddComponentsToRepository(new List<IComponent> { TestData.Component(source, "NIC_DRV_WIN_1.10.0.exe") }, target).Status);
            Assert.Equal(eStatus.Success, TestData.Controller.AddBundlesToRepository(new List<IBundle>(source.Bundles), target).Status);

            foreach (IRepository result in new[] { target, TestData.SaveAndLoad(target) })
            {
                Assert.Equal(5, result.Components.Count);
                Assert.Equal(3, result.Bundles.Count);
                Assert.Equal(3, result.Devices.Count);
                // The platform and OS counts must match those taken before the import, so rows the
                // target already held are not added twice. The loop checks this both in memory and
                // after a save and reload.
                Assert.Equal(iPlatforms, result.Platforms.Count);
                Assert.Equal(iOperatingSystems, result.OperatingSystems.Count);
                // Importing the bundles must link the re-added NIC driver into B-WIN-2 again.
                Assert.Equal(new[] { "NIC_DRV_WIN_1.10.0.exe", "NIC_FW_WIN_3.0.1.exe" }, TestData.FileNames(TestData.Bundle(result, "B-WIN-2").Components));
            }
        }

        [Fact]
        public void EqualDevicesPlatformsAndOSes_AreOneInAHashSet()
        {
            string strCatalog = Path.Combine(TestData.NewFolder(), "catalog.xml");
            File.WriteAllText(strCatalog, File.ReadAllText(TestData.CatalogPath).Replace("Gigabit Ethernet Adapter", "Gigabit Adapter")
                .Replace("<ModelName>R710</ModelName>", "<ModelName>R710 Rack</ModelName>").Replace("<OSDescription>Windows Server 2008 R2", "<OSDescription>Windows 2008 R2"));
            IRepository repository = TestData.Load();
            IRepository renamed = TestData.Load(strCatalog);

            // A HashSet keeps one element only when Equals and GetHashCode both treat the renamed
            // item as the original. Equality must therefore rest on ID, BiosID and OSCode, not on
            // the edited names and descriptions.
            Assert.Single(new HashSet<IDevice>(repository.Devices.Concat(renamed.Devices).Where(device => device.ID == "DEV1")));
            Assert.Single(new HashSet<IPlatform>(repository.Platforms.Concat(renamed.Platforms).Where(platform => platform.BiosID == "0x0100")));
            Assert.Single(new HashSet<IOperatingSystem>(repository.OperatingSystems.Concat(renamed.OperatingSystems).Where(os => os.OSCode == "W2K8R2")));
        }
    }
}
