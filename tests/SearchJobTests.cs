/*
 * Exercises the controller's search and lookup jobs against one catalog and checks each result by
 * its file names or bundle IDs, sorted so the order the controller returns does not matter. The
 * tests cover saving and loading a search, searching the repository, given components and given
 * bundles by each criterion, finding the devices, systems, OSes, bundles and owning repository
 * tied to components or bundles, and keeping only the latest versions. Every test gets the shared
 * controller, the catalog, searches and lookups from TestData.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Interfaces.Applications.Objects;
using Xunit;

namespace RepositoryController.Tests
{
    /// <summary>
    /// Jobs that search and query repositories.
    /// </summary>
    public class SearchJobTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so the catalog is loaded again
        /// for every test and no test sees another's repository.
        /// </summary>
        private IRepository m_repository = TestData.Load();

        [Fact]
        public void SaveSearchAndLoadSearch_KeepTheNameAndCriteria()
        {
            // CreateSearch fills the ref argument, so it starts as null.
            ISearch search = null;
            Assert.Equal(eStatus.Success, TestData.Controller.CreateSearch(ref search).Status);
            // A new search has no criteria, so the two set below are the only entries that must
            // survive the round trip.
            Assert.Empty(search.Criteria);
            search.Name = "Network drivers";
            search.Criteria[eSearchCriteria.Basic] = "gigabit";
            search.Criteria[eSearchCriteria.ProjectType] = "Driver";
            // A fresh folder per run keeps the saved file from clashing with earlier runs.
            string strFile = Path.Combine(TestData.NewFolder(), "search.xml");
            Assert.Equal(eStatus.Success, TestData.Controller.SaveSearch(strFile, search).Status);

            ISearch loaded = null;
            Assert.Equal(eStatus.Success, TestData.Controller.LoadSearch(strFile, ref loaded).Status);
            Assert.Equal("Network drivers", loaded.Name);
            Assert.Equal(search.Criteria, loaded.Criteria);

            // A missing file is expected to come back as an Error status with this message, not as
            // an exception.
            IStatus status = TestData.Controller.LoadSearch(strFile + ".missing", ref loaded);
            Assert.Equal(eStatus.Error, status.Status);
            Assert.Equal("File Not Found", status.Message);
        }

        /// <summary>
        /// Each row sets one criterion and expects the matching file names sorted and joined by
        /// spaces, or an empty string when nothing matches. Rows such as "NETWORK dri", "firmware"
        /// and "LUP" expect matching to ignore case and to find the text inside a longer value.
        /// </summary>
        [Theory]
        [InlineData(eSearchCriteria.Basic, "NETWORK dri", "NIC_DRV_WIN_1.10.0.exe NIC_DRV_WIN_1.9.2.exe")]
        [InlineData(eSearchCriteria.OS, "Enterprise", "RAID_DRV_LIN_5.2.0.bin")]
        [InlineData(eSearchCriteria.OS, "LUP", "RAID_DRV_LIN_5.2.0.bin")]
        [InlineData(eSearchCriteria.System, "D620", "VIDEO_DRV_WIN_2.0.exe")]
        [InlineData(eSearchCriteria.Device, "raid controller", "RAID_DRV_LIN_5.2.0.bin")]
        [InlineData(eSearchCriteria.VendorVersion, "1.9", "NIC_DRV_WIN_1.9.2.exe")]
        [InlineData(eSearchCriteria.ProjectType, "firmware", "NIC_FW_WIN_3.0.1.exe")]
        [InlineData(eSearchCriteria.UrgencyDescription, "Urgent", "NIC_DRV_WIN_1.10.0.exe")]
        [InlineData(eSearchCriteria.ComponentLOB, "officeline", "VIDEO_DRV_WIN_2.0.exe")]
        [InlineData(eSearchCriteria.Basic, "no such text", "")]
        public void SearchRepositoryForComponents_FindsByEachCriterion(eSearchCriteria criteria, string strText, string strExpected)
        {
            List<IComponent> lstResults = null;
            Assert.Equal(eStatus.Success, TestData.Controller.SearchRepositoryForComponents(TestData.Search(criteria, strText), m_repository, ref lstResults).Status);
            Assert.Equal(strExpected, string.Join(" ", TestData.FileNames(lstResults)));

            // A null search is expected to return every component, and the status is not checked
            // here.
            TestData.Controller.SearchRepositoryForComponents(null, m_repository, ref lstResults);
            // The catalog holds five components.
            Assert.Equal(5, lstResults.Count);
        }

        [Fact]
        public void SearchComponentsAndBundlesForComponents_SearchTheGivenOnes()
        {
            List<IComponent> lstResults = null;
            // The criterion "Driver" should exclude the firmware that is also in B-WIN-1.
            ISearch search = TestData.Search(eSearchCriteria.ProjectType, "Driver");
            List<IComponent> lstComponents = new List<IComponent>(TestData.Bundle(m_repository, "B-WIN-1").Components);
            Assert.Equal(eStatus.Success, TestData.Controller.SearchComponentsForComponents(search, lstComponents, ref lstResults).Status);
            // Only the 1.9.2 driver is both in B-WIN-1 and a driver.
            Assert.Equal(new[] { "NIC_DRV_WIN_1.9.2.exe" }, TestData.FileNames(lstResults));

            List<IBundle> lstBundles = new List<IBundle> { TestData.Bundle(m_repository, "B-WIN-2"), TestData.Bundle(m_repository, "B-LIN-1") };
            Assert.Equal(eStatus.Success, TestData.Controller.SearchBundlesForComponents(search, lstBundles, ref lstResults).Status);
            // The components of both given bundles are searched and their matches are put into one
            // list.
            Assert.Equal(new[] { "NIC_DRV_WIN_1.10.0.exe", "RAID_DRV_LIN_5.2.0.bin" }, TestData.FileNames(lstResults));
        }

        /// <summary>
        /// A bundle matches on its own fields or through its components. For example, "1.9.2" finds
        /// B-WIN-1 only through its component NIC_DRV_WIN_1.9.2.exe, and "RAID" finds B-LIN-1
        /// through its RAID driver.
        /// </summary>
        [Theory]
        [InlineData(eSearchCriteria.Basic, "refresh", "B-WIN-2")]
        [InlineData(eSearchCriteria.System, "r710", "B-LIN-1 B-WIN-1 B-WIN-2")]
        [InlineData(eSearchCriteria.OS, "2008 R2", "B-WIN-1 B-WIN-2")]
        [InlineData(eSearchCriteria.OS, "LUP", "B-LIN-1")]
        [InlineData(eSearchCriteria.Basic, "1.9.2", "B-WIN-1")]
        [InlineData(eSearchCriteria.Device, "RAID", "B-LIN-1")]
        public void SearchRepositoryAndBundlesForBundles_MatchBundlesAndTheirComponents(eSearchCriteria criteria, string strText, string strExpected)
        {
            ISearch search = TestData.Search(criteria, strText);
            List<IBundle> lstResults = null;
            Assert.Equal(eStatus.Success, TestData.Controller.SearchRepositoryForBundles(search, m_repository, ref lstResults).Status);
            Assert.Equal(strExpected, string.Join(" ", lstResults.Select(bundle => bundle.ID).OrderBy(strID => strID)));

            List<IBundle> lstBundles = new List<IBundle> { TestData.Bundle(m_repository, "B-WIN-1"), TestData.Bundle(m_repository, "B-LIN-1") };
            Assert.Equal(eStatus.Success, TestData.Controller.SearchBundlesForBundles(search, lstBundles, ref lstResults).Status);
            // Only B-WIN-1 and B-LIN-1 are searched here, so the expectation is the repository
            // result without B-WIN-2. For "refresh" that leaves an empty string.
            Assert.Equal(string.Join(" ", strExpected.Split(' ').Where(strID => strID != "B-WIN-2")), string.Join(" ", lstResults.Select(bundle => bundle.ID).OrderBy(strID => strID)));
        }

        [Fact]
        public void SearchRepositoryForBundles_ReportsAFailedSearch()
        {
            List<IBundle> lstResults = null;
            // A criterion with null text is expected to fail the search with an Error status
            // rather than match nothing.
            IStatus status = TestData.Controller.SearchRepositoryForBundles(TestData.Search(eSearchCriteria.Device, null), m_repository, ref lstResults);
            Assert.Equal(eStatus.Error, status.Status);
        }

        /// <summary>
        /// Each lookup gathers related objects across all the given items and is expected to list
        /// each object once.
        /// </summary>
        [Fact]
        public void GetRelatedObjects_ListEachOnce()
        {
            List<IComponent> lstComponents = new List<IComponent>(m_repository.Components);
            List<IBundle> lstBundles = new List<IBundle>(m_repository.Bundles);

            List<IDevice> lstDevices = null;
            Assert.Equal(eStatus.Success, TestData.Controller.GetDevicesForComponents(lstComponents, ref lstDevices).Status);
            Assert.Equal(new[] { "Gigabit Ethernet Adapter", "RAID Controller", "Video Controller" }, lstDevices.Select(device => device.Name).OrderBy(strName => strName));
            List<IPlatform> lstPlatforms = null;
            Assert.Equal(eStatus.Success, TestData.Controller.GetSystemsForComponents(lstComponents, ref lstPlatforms).Status);
            Assert.Equal(new[] { "D620 Desktop", "R710" }, lstPlatforms.Select(platform => platform.ModelName).OrderBy(strName => strName));
            List<IOperatingSystem> lstOSes = null;
            Assert.Equal(eStatus.Success, TestData.Controller.GetOSesForComponents(lstComponents, ref lstOSes).Status);
            Assert.Equal(new[] { "RHEL5", "W2K3", "W2K8R2" }, lstOSes.Select(os => os.OSCode).OrderBy(strCode => strCode));
            // Bundles are tied only to R710, while their components also reach the D620 Desktop.
            Assert.Equal(eStatus.Success, TestData.Controller.GetSystemsForBundles(lstBundles, ref lstPlatforms).Status);
            Assert.Equal("R710", Assert.Single(lstPlatforms).ModelName);
            Assert.Equal(eStatus.Success, TestData.Controller.GetOSesForBundles(lstBundles, ref lstOSes).Status);
            Assert.Equal(new[] { "LIN", "W2K8R2" }, lstOSes.Select(os => os.OSCode).OrderBy(strCode => strCode));

            List<IBundle> lstResults = null;
            IComponent firmware = TestData.Component(m_repository, "NIC_FW_WIN_3.0.1.exe");
            // The same firmware is passed twice. It belongs to B-WIN-1 and B-WIN-2, and each
            // bundle must still appear once.
            Assert.Equal(eStatus.Success, TestData.Controller.GetBundlesForComponents(new List<IComponent> { firmware, firmware }, ref lstResults).Status);
            Assert.Equal(new[] { "B-WIN-1", "B-WIN-2" }, lstResults.Select(bundle => bundle.ID).OrderBy(strID => strID));

            IRepository owner = null;
            Assert.Equal(eStatus.Success, TestData.Controller.GetRepositoryForComponent(firmware, ref owner).Status);
            // Assert.Same requires the very repository instance that was loaded, not an equal
            // copy.
            Assert.Same(m_repository, owner);
            // Clearing owner keeps the next check from passing on the value left by the last call.
            owner = null;
            Assert.Equal(eStatus.Success, TestData.Controller.GetRepositoryForBundle(lstBundles[0], ref owner).Status);
            Assert.Same(m_repository, owner);
        }

        [Fact]
        public void LatestVersions_KeepsTheNewestComponentsAndBundles()
        {
            List<IComponent> lstComponents = null;
            // NIC_DRV_WIN_1.10.0 must beat 1.9.2. That only holds if versions are compared part by
            // part as numbers (10 > 9), because as text "1.10" sorts before "1.9". Five components
            // drop to four.
            Assert.Equal(eStatus.Success, TestData.Controller.LatestVersions(new List<IComponent>(m_repository.Components), ref lstComponents).Status);
            Assert.Equal(new[] { "NIC_DRV_WIN_1.10.0.exe", "NIC_FW_WIN_3.0.1.exe", "RAID_DRV_LIN_5.2.0.bin", "VIDEO_DRV_WIN_2.0.exe" }, TestData.FileNames(lstComponents));

            List<IBundle> lstBundles = null;
            // The bundle overload keeps B-WIN-2 over B-WIN-1 and keeps B-LIN-1, which has no
            // rival.
            Assert.Equal(eStatus.Success, TestData.Controller.LatestVersions(new List<IBundle>(m_repository.Bundles), ref lstBundles).Status);
            Assert.Equal(new[] { "B-LIN-1", "B-WIN-2" }, lstBundles.Select(bundle => bundle.ID).OrderBy(strID => strID));
        }
    }
}
