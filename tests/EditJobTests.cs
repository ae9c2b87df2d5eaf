/*
 * Runs the controller's editing jobs on repositories and bundles, and for most of them checks the
 * result both in memory and in the repository returned by TestData.SaveAndLoad. Tests start either
 * from the test catalog held in m_repository or from empty repositories made with
 * CreateEmptyRepository. That catalog has five components and the bundles B-WIN-1, B-WIN-2 and
 * B-LIN-1. Each controller call returns a status whose Status is asserted, and new objects come
 * back through ref parameters.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Interfaces.Applications.Objects;
using Xunit;

namespace RepositoryController.Tests
{
    /// <summary>
    /// Jobs that edit repositories and bundles; each change must also show in the catalog written then.
    /// </summary>
    public class EditJobTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test edits its own
        /// freshly loaded repository and no change leaks into another test.
        /// </summary>
        private IRepository m_repository = TestData.Load();

        [Fact]
        public void AddNewBundles_GiveWindowsAndLinuxBundlesTheirGenericOSes()
        {
            IRepository repository = null;
            TestData.Controller.CreateEmptyRepository(ref repository, "Bundles");
            IBundle windows = null;
            IBundle linux = null;
            // Both new bundles come back through the ref parameters, which lets the test find them
            // by ID again after the round trip.
            Assert.Equal(eStatus.Success, TestData.Controller.AddNewWindowsBundle(repository, ref windows).Status);
            Assert.Equal(eStatus.Success, TestData.Controller.AddNewLinuxBundle(repository, ref linux).Status);

            Assert.Equal(2, repository.Bundles.Count);
            Assert.Equal("WIN", windows.OSType);
            Assert.Equal(new[] { "WIN" }, windows.OperatingSystems.Select(os => os.OSCode));
            Assert.Equal("LIN", linux.OSType);
            // A new Linux bundle holds four operating system entries that all carry the generic
            // code LIN, while a Windows one holds a single WIN entry.
            Assert.Equal(new[] { "LIN", "LIN", "LIN", "LIN" }, linux.OperatingSystems.Select(os => os.OSCode));
            IRepository saved = TestData.SaveAndLoad(repository);
            // All four Linux entries must survive the round trip, even though they share one code.
            Assert.Equal(4, TestData.Bundle(saved, linux.ID).OperatingSystems.Count);
            Assert.Equal("WIN", TestData.Bundle(saved, windows.ID).OSType);
        }

        [Fact]
        public void OperatingSystemsAndPlatformsOfABundle_AreAddedAndRemoved()
        {
            IBundle bundle = TestData.Bundle(m_repository, "B-WIN-1");
            IComponent video = TestData.Component(m_repository, "VIDEO_DRV_WIN_2.0.exe");
            // B-WIN-1 starts with W2K8R2 and R710 only, so the sorted lists below expect each code
            // once after the video driver's operating systems and platforms are added.
            Assert.Equal(eStatus.Success, TestData.Controller.AddOperatingSystemsToBundle(bundle, new List<IOperatingSystem>(video.OperatingSystems)).Status);
            Assert.Equal(eStatus.Success, TestData.Controller.AddPlatformsToBundle(bundle, new List<IPlatform>(video.Platforms)).Status);
            Assert.Equal(new[] { "W2K3", "W2K8R2" }, bundle.OperatingSystems.Select(os => os.OSCode).OrderBy(strCode => strCode));
            Assert.Equal(new[] { "D620 Desktop", "R710" }, bundle.Platforms.Select(platform => platform.ModelName).OrderBy(strName => strName));

            // The entries to remove are taken from the bundle's own list and materialized with
            // ToList first, so the list is not changed while a query over it is still being
            // enumerated.
            Assert.Equal(eStatus.Success, TestData.Controller.RemoveOperatingSystemsFromBundle(bundle, bundle.OperatingSystems.Where(os => os.OSCode == "W2K8R2").ToList()).Status);
            Assert.Equal(eStatus.Success, TestData.Controller.RemovePlatformsFromBundle(bundle, bundle.Platforms.Where(platform => platform.ModelName == "R710").ToList()).Status);
            // The same checks run on the edited bundle and on its counterpart in the saved and
            // reloaded repository.
            foreach (IBundle result in new[] { bundle, TestData.Bundle(TestData.SaveAndLoad(m_repository), "B-WIN-1") })
            {
                Assert.Equal("W2K3", Assert.Single(result.OperatingSystems).OSCode);
                Assert.Equal("D620 Desktop", Assert.Single(result.Platforms).ModelName);
            }
        }

        [Fact]
        public void ValidateComponentsAsBundle_ReportsEachMismatch()
        {
            List<IComponent> lstComponents = new List<IComponent>(m_repository.Components);
            IBundleValidation report = null;
            Assert.Equal(eStatus.Success, TestData.Controller.ValidateComponentsAsBundle(lstComponents, TestData.Bundle(m_repository, "B-WIN-1"), ref report).Status);

            // One component can appear under several states: the Linux RAID driver is both
            // Unsupported and UnMatchedOS for this Windows bundle.
            Assert.Equal(new[] { "RAID_DRV_LIN_5.2.0.bin" }, TestData.FileNames(report.ValidationResults[eValidationState.Unsupported]));
            Assert.Equal(new[] { "VIDEO_DRV_WIN_2.0.exe" }, TestData.FileNames(report.ValidationResults[eValidationState.UnMatchedSystems]));
            Assert.Equal(new[] { "RAID_DRV_LIN_5.2.0.bin", "VIDEO_DRV_WIN_2.0.exe" }, TestData.FileNames(report.ValidationResults[eValidationState.UnMatchedOS]));
            // Only 1.9.2 is flagged as older and 1.10.0 is not, so versions must be compared by
            // number: 10 is greater than 9, although the string 1.10.0 sorts before 1.9.2.
            Assert.Equal(new[] { "NIC_DRV_WIN_1.9.2.exe" }, TestData.FileNames(report.ValidationResults[eValidationState.OlderVersion]));
        }

        [Fact]
        public void CopyComponentsToBundle_CopiesThoseThatPassAndReplacesOlderVersions()
        {
            IRepository other = null;
            TestData.Controller.CreateEmptyRepository(ref other, "Packages");
            // The storage package is imported into a separate repository, so copying it brings in
            // a component from outside m_repository.
            TestData.Controller.ImportComponent(System.IO.Path.Combine(TestData.Folder, "packages", "STORAGE_DRV_WIN_4.1.exe"), ref other);
            IBundle bundle = TestData.Bundle(m_repository, "B-WIN-1");
            List<IComponent> lstComponents = new List<IComponent>
            {
                TestData.Component(m_repository, "NIC_DRV_WIN_1.10.0.exe"),
                TestData.Component(m_repository, "VIDEO_DRV_WIN_2.0.exe"),
                TestData.Component(other, "STORAGE_DRV_WIN_4.1.exe")
            };
            IBundleValidation report = null;
            Assert.Equal(eStatus.Success, TestData.Controller.CopyComponentsToBundle(lstComponents, bundle, ref report).Status);

            Assert.Contains(report.ValidationResults[eValidationState.UnMatchedSystems], component => component.FileName == "VIDEO_DRV_WIN_2.0.exe");
            string[] arrExpected = new[] { "NIC_DRV_WIN_1.10.0.exe", "NIC_FW_WIN_3.0.1.exe", "STORAGE_DRV_WIN_4.1.exe" };
            // NIC_DRV_WIN_1.10.0.exe takes the place of 1.9.2 in the bundle, the video driver is
            // turned away, and the storage driver joins.
            Assert.Equal(arrExpected, TestData.FileNames(bundle.Components));
            // The repository grows from five to six components because only the storage driver
            // came from another repository.
            Assert.Equal(6, m_repository.Components.Count);
            Assert.Equal(arrExpected, TestData.FileNames(TestData.Bundle(TestData.SaveAndLoad(m_repository), "B-WIN-1").Components));
        }

        [Fact]
        public void RemoveComponentFromBundle_KeepsItInTheRepository()
        {
            IBundle bundle = TestData.Bundle(m_repository, "B-WIN-1");
            IComponent firmware = TestData.Component(m_repository, "NIC_FW_WIN_3.0.1.exe");
            Assert.Equal(eStatus.Success, TestData.Controller.RemoveComponentFromBundle(firmware, bundle).Status);

            Assert.Equal(new[] { "NIC_DRV_WIN_1.9.2.exe" }, TestData.FileNames(bundle.Components));
            // The firmware stays attached to B-WIN-2 and remains one of the repository's five
            // components.
            Assert.Equal(new[] { "B-WIN-2" }, firmware.Bundles.Select(owner => owner.ID));
            IRepository saved = TestData.SaveAndLoad(m_repository);
            Assert.Equal(new[] { "NIC_DRV_WIN_1.9.2.exe" }, TestData.FileNames(TestData.Bundle(saved, "B-WIN-1").Components));
            Assert.Equal(5, saved.Components.Count);
        }

        [Fact]
        public void AddToRepository_CopiesComponentsAndBundlesAndClonesBundles()
        {
            IRepository target = null;
            TestData.Controller.CreateEmptyRepository(ref target, "Target");
            Assert.Equal(eStatus.Success, TestData.Controller.AddComponentsToRepository(new List<IComponent> { TestData.Component(m_repository, "VIDEO_DRV_WIN_2.0.exe") }, target).Status);
            Assert.Equal("D620 Desktop", Assert.Single(TestData.Component(target, "VIDEO_DRV_WIN_2.0.exe").Platforms).ModelName);
            // Adding a component that the target already holds fails.
            Assert.Equal(eStatus.Failed, TestData.Controller.AddComponentsToRepository(new List<IComponent> { TestData.Component(m_repository, "VIDEO_DRV_WIN_2.0.exe") }, target).Status);
            // Adding B-WIN-1 also brings its two components, making three with the video driver,
            // together with its operating system and platform.
            Assert.Equal(eStatus.Success, TestData.Controller.AddBundlesToRepository(new List<IBundle> { TestData.Bundle(m_repository, "B-WIN-1") }, target).Status);

            IBundle copied = TestData.Bundle(target, "B-WIN-1");
            Assert.Equal(new[] { "NIC_DRV_WIN_1.9.2.exe", "NIC_FW_WIN_3.0.1.exe" }, TestData.FileNames(copied.Components));
            Assert.Equal("W2K8R2", Assert.Single(copied.OperatingSystems).OSCode);
            Assert.Equal("R710", Assert.Single(copied.Platforms).ModelName);
            Assert.Equal(3, target.Components.Count);

            Assert.Equal(eStatus.Success, TestData.Controller.CloneBundlesInRepository(new List<IBundle> { copied }, target).Status);
            // The clone gets a new ID but keeps the name, components and platform of its source.
            IBundle clone = target.Bundles.Single(bundle => bundle.ID != "B-WIN-1");
            Assert.Equal(copied.Name, clone.Name);
            Assert.Equal(TestData.FileNames(copied.Components), TestData.FileNames(clone.Components));
            Assert.Equal("R710", Assert.Single(clone.Platforms).ModelName);
            IRepository saved = TestData.SaveAndLoad(target);
            Assert.Equal(2, saved.Bundles.Count);
            // The saved target still has three components, so cloning added no component entries
            // of its own.
            Assert.Equal(3, saved.Components.Count);

            string strCatalog = Path.Combine(TestData.CopyOfData(), "catalog.xml");
            // Renaming the firmware file in the catalog copy to one containing a single quote
            // checks that such a file name passes through AddBundlesToRepository unchanged.
            File.WriteAllText(strCatalog, File.ReadAllText(strCatalog).Replace("NIC_FW_WIN_3.0.1.exe", "NIC_FW_WIN_3.0.1'.exe"));
            Assert.Equal(eStatus.Success, TestData.Controller.AddBundlesToRepository(new List<IBundle> { TestData.Bundle(TestData.Load(strCatalog), "B-WIN-2") }, target).Status);
            Assert.Contains("NIC_FW_WIN_3.0.1'.exe", TestData.FileNames(TestData.Bundle(target, "B-WIN-2").Components));
        }

        [Fact]
        public void RemoveFromRepository_TakesComponentsOutOfEveryBundle()
        {
            IComponent firmware = TestData.Component(m_repository, "NIC_FW_WIN_3.0.1.exe");
            // Removing a component from the repository also takes it out of every bundle, leaving
            // four components.
            Assert.Equal(eStatus.Success, TestData.Controller.RemoveComponentFromRepository(firmware, m_repository).Status);
            Assert.Equal(eStatus.Success, TestData.Controller.RemoveBundleFromRepository(TestData.Bundle(m_repository, "B-LIN-1"), m_repository).Status);

            foreach (IRepository result in new[] { m_repository, TestData.SaveAndLoad(m_repository) })
            {
                Assert.Equal(4, result.Components.Count);
                Assert.Equal(new[] { "B-WIN-1", "B-WIN-2" }, result.Bundles.Select(bundle => bundle.ID).OrderBy(strID => strID));
                Assert.All(result.Bundles, bundle => Assert.DoesNotContain(bundle.Components, component => component.FileName == "NIC_FW_WIN_3.0.1.exe"));
            }
        }

        [Fact]
        public void UpdateBundleID_MovesTheBundlesEntriesAndRefusesAnIDInUse()
        {
            IBundle bundle = TestData.Bundle(m_repository, "B-WIN-1");
            Assert.Equal(eStatus.Success, TestData.Controller.UpdateBundleID("B-WIN-NEW", ref bundle).Status);
            Assert.Equal("B-WIN-NEW", bundle.ID);
            IBundle saved = TestData.Bundle(TestData.SaveAndLoad(m_repository), "B-WIN-NEW");
            Assert.Equal(2, saved.Components.Count);
            Assert.Equal("W2K8R2", Assert.Single(saved.OperatingSystems).OSCode);
            Assert.Equal("R710", Assert.Single(saved.Platforms).ModelName);

            // B-LIN-1 is already taken, so the rename is refused with this status and message, and
            // the bundle keeps B-WIN-NEW.
            IStatus status = TestData.Controller.UpdateBundleID("B-LIN-1", ref bundle);
            Assert.Equal(eStatus.INTERNAL_OPERATION_ERROR, status.Status);
            Assert.Equal("BundleID not unique in Repository", status.Message);
        }
    }
}
