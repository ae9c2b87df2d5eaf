/*
 * Runs the controller's export and reporting jobs on the test catalog and inspects what they write
 * to disk or return. The outputs checked are unpacked driver folders with an install batch file,
 * deployment packs with scripts and a readme per bundle, and an HTML readme of devices. Component
 * differences between two repositories are checked together with their HTML report, as are SUU
 * validation and SUU repository creation. Jobs that run through a download manager are awaited
 * with TestData.WaitFor before their output is read. Two private helpers give file listings in
 * ordinal order and MD5 hashes as lowercase hex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Interfaces.Applications.Objects;
using Xunit;

namespace RepositoryController.Tests
{
    /// <summary>
    /// Jobs that export bundles and report on repositories.
    /// </summary>
    public class ExportJobTests
    {
        /// <summary>
        /// A fresh repository is loaded for every test, because xUnit makes a new instance of the
        /// class per test.
        /// </summary>
        private IRepository m_repository = TestData.Load();

        [Fact]
        public void ExportDrivers_UnpacksTheWindowsDriverPackagesPerOS()
        {
            string strOutput = TestData.NewFolder();
            List<IComponent> lstResults = null;
            List<IBundle> lstBundles = new List<IBundle> { TestData.Bundle(m_repository, "B-WIN-1"), TestData.Bundle(m_repository, "B-LIN-1") };
            // Only the Windows driver package is exported: B-WIN-1's firmware and the whole Linux
            // bundle yield neither results nor folders.
            Assert.Equal(eStatus.Success, TestData.Controller.ExportDrivers(strOutput, lstBundles, ref lstResults).Status);

            Assert.Equal(new[] { "NIC_DRV_WIN_1.9.2.exe" }, TestData.FileNames(lstResults));
            string strBundleFolder = Path.Combine(strOutput, "PowerNode R710 Windows");
            // Drivers go under the bundle's folder, then a folder per operating system, then a
            // folder named after the package file without its extension.
            string strDrivers = Path.Combine(strBundleFolder, "Windows Server 2008 R2(64 bit)", "NIC_DRV_WIN_1.9.2");
            Assert.Equal(new[] { "netdrv.inf", "netdrv.sys" }, Directory.GetFiles(strDrivers).Select(Path.GetFileName).OrderBy(strName => strName));
            string[] arrBatchFile = File.ReadAllLines(Path.Combine(strBundleFolder, "InstallDrivers.bat"));
            Assert.Contains("set OLDDIR=%CD%", arrBatchFile);
            // %~dp0 expands to the drive and folder of the batch file itself, so each cd works
            // from wherever the script is started, while OLDDIR keeps the starting directory.
            Assert.Contains(@"cd /D ""%~dp0Windows Server 2008 R2(64 bit)\NIC_DRV_WIN_1.9.2""", arrBatchFile);
            // The script ends with pause, so its window stays open after the last install.
            Assert.Equal("pause", arrBatchFile.Last());
            Assert.Equal(new[] { strBundleFolder }, Directory.GetDirectories(strOutput));
        }

        [Fact]
        public void ExportDrivers_TakesAWindowsXPDriverFromItsWindows2000Folder()
        {
            string strFolder = TestData.CopyOfData();
            string strCatalog = Path.Combine(strFolder, "catalog.xml");
            // Inserts a ReleaseOSes element for Windows XP, tied to ReleaseID R100, before every
            // ReleaseOSLanguages element of the catalog copy.
            File.WriteAllText(strCatalog, File.ReadAllText(strCatalog).Replace("<ReleaseOSLanguages>",
                "<ReleaseOSes><ReleaseID>R100</ReleaseID><OSCode>WXP</OSCode><OSVendor>Microsoft</OSVendor><OSDescription>Windows XP</OSDescription><MajorVersion>5</MajorVersion><MinorVersion>1</MinorVersion><OSArch>x86</OSArch></ReleaseOSes><ReleaseOSLanguages>"));
            // The package is a zip archive, and an extra entry win200032/netxp.inf is written into
            // the copy so the export has an XP driver to take.
            using (ZipArchive archive = ZipFile.Open(Path.Combine(strFolder, "drivers", "NIC_DRV_WIN_1.9.2.exe"), ZipArchiveMode.Update))
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry("win200032/netxp.inf").Open()))
            {
                writer.Write("[Version]");
            }
            string strOutput = TestData.NewFolder();
            List<IComponent> lstResults = null;
            List<IBundle> lstBundles = new List<IBundle> { TestData.Bundle(TestData.Load(strCatalog), "B-WIN-1") };
            Assert.Equal(eStatus.Success, TestData.Controller.ExportDrivers(strOutput, lstBundles, ref lstResults).Status);

            string strDrivers = Path.Combine(strOutput, "PowerNode R710 Windows", "Windows Server 2000(32 bit)", "NIC_DRV_WIN_1.9.2");
            // The XP release lands in the folder named for Windows Server 2000 (32 bit), which
            // holds only the file from win200032.
            Assert.Equal(new[] { "netxp.inf" }, Directory.GetFileSystemEntries(strDrivers).Select(Path.GetFileName));
        }

        [Fact]
        public void ExportDeploymentPackForRepository_WritesScriptsReadmeAndPackagesPerBundle()
        {
            string strOutput = TestData.NewFolder();
            IDownloadManager downloadManager = null;
            List<IBundle> lstBundles = new List<IBundle> { TestData.Bundle(m_repository, "B-WIN-1"), TestData.Bundle(m_repository, "B-LIN-1") };
            Assert.Equal(eStatus.Success, TestData.Controller.ExportDeploymentPackForRepository(strOutput, lstBundles, ref downloadManager, null).Status);
            // The packages are copied through the returned download manager, so the folders are
            // checked only after it has finished.
            TestData.WaitFor(downloadManager);

            string strWindows = Path.Combine(strOutput, "PowerNode R710 Windows");
            // Ordinal order puts ReadMe.html before apply_components.bat because 'R' (0x52) sorts
            // below 'a' (0x61).
            Assert.Equal(new[] { "NIC_DRV_WIN_1.9.2.exe", "NIC_FW_WIN_3.0.1.exe", "ReadMe.html", "apply_components.bat" }, FileNamesIn(strWindows));
            Assert.Contains("NIC_FW_WIN_3.0.1.exe /s", File.ReadAllText(Path.Combine(strWindows, "apply_components.bat")));
            string strLinux = Path.Combine(strOutput, "PowerNode R710 Linux");
            Assert.Equal(new[] { "RAID_DRV_LIN_5.2.0.bin", "ReadMe.html", "apply_components.sh" }, FileNamesIn(strLinux));
            // The Windows script calls the firmware with /s, and the Linux one runs the binary
            // from its own folder with -q.
            Assert.Contains("./RAID_DRV_LIN_5.2.0.bin -q", File.ReadAllText(Path.Combine(strLinux, "apply_components.sh")));
        }

        [Fact]
        public void PDKReadme_MarksTheDriversAndFirmwareOfEachBundlesDevices()
        {
            string strFile = Path.Combine(TestData.NewFolder(), "readme.html");
            Assert.Equal(eStatus.Success, TestData.Controller.PDKReadme(m_repository, strFile).Status);

            // All whitespace is stripped so the checks do not depend on indentation or line
            // breaks, which is why the expected text below has no spaces.
            string strHtml = string.Concat(File.ReadAllText(strFile).Where(ch => !char.IsWhiteSpace(ch)));
            Assert.Contains("<td>PowerNode:R710</td>", strHtml);
            Assert.Contains("<td>RedHatEnterpriseLinux5</td>", strHtml);
            Assert.Contains("WindowsupdatesofthePowerNodeR710:PowerNode:R710:WindowsServer2008R2", strHtml);
            Assert.Contains("<td>GigabitEthernetAdapter</td><tdalign=\"Center\">Y</td><tdalign=\"Center\">Y</td>", strHtml);
            // Each device row holds two centered Y or N cells: the RAID controller row has Y then
            // N, unlike the network adapter's Y and Y.
            Assert.Contains("<td>RAIDController</td><tdalign=\"Center\">Y</td><tdalign=\"Center\">N</td>", strHtml);
        }

        [Fact]
        public void DiffComponents_FindHashAddedRemovedAndVersionDifferences()
        {
            string strFolder = TestData.CopyOfData();
            string strCatalog = Path.Combine(strFolder, "catalog.xml");
            // The firmware's MD5 in the catalog copy is swapped for a fixed other value, so that
            // component differs only by hash between the two repositories.
            File.WriteAllText(strCatalog, File.ReadAllText(strCatalog).Replace(FileHash(Path.Combine(strFolder, "firmware", "NIC_FW_WIN_3.0.1.exe")), "0123456789abcdef0123456789abcdef"));
            IRepository baseRepository = TestData.Load(strCatalog);
            // Dropping 1.10.0 from the base and the Linux RAID driver from the compared repository
            // makes 1.10.0 the only added component and the RAID driver the only removed one.
            TestData.Controller.RemoveComponentFromRepository(TestData.Component(baseRepository, "NIC_DRV_WIN_1.10.0.exe"), baseRepository);
            TestData.Controller.RemoveComponentFromRepository(TestData.Component(m_repository, "RAID_DRV_LIN_5.2.0.bin"), m_repository);
            List<IComponent> lstBase = new List<IComponent>(baseRepository.Components);
            List<IComponent> lstCompareTo = new List<IComponent>(m_repository.Components);

            List<IComponent> lstHashDiff = null;
            Assert.Equal(eStatus.Success, TestData.Controller.DiffComponentsByHashCode(lstBase, lstCompareTo, ref lstHashDiff).Status);
            Assert.Equal(new[] { "NIC_FW_WIN_3.0.1.exe" }, TestData.FileNames(lstHashDiff));
            List<IComponent> lstAdded = null;
            List<IComponent> lstRemoved = null;
            Assert.Equal(eStatus.Success, TestData.Controller.DiffComponentsByAddedAndRemoved(lstBase, lstCompareTo, ref lstAdded, ref lstRemoved).Status);
            Assert.Equal(new[] { "NIC_DRV_WIN_1.10.0.exe" }, TestData.FileNames(lstAdded));
            Assert.Equal(new[] { "RAID_DRV_LIN_5.2.0.bin" }, TestData.FileNames(lstRemoved));
            Dictionary<IComponent, List<IComponent>> dicVersionDiff = null;
            Assert.Equal(eStatus.Success, TestData.Controller.DiffComponentsByVersion(lstBase, lstCompareTo, ref dicVersionDiff).Status);
            KeyValuePair<IComponent, List<IComponent>> pair = Assert.Single(dicVersionDiff);
            Assert.Equal("NIC_DRV_WIN_1.10.0.exe", pair.Key.FileName);
            // The newer 1.10.0 maps to the older 1.9.2 from the base list, and Assert.Same
            // requires it to be that very object.
            Assert.Same(TestData.Component(baseRepository, "NIC_DRV_WIN_1.9.2.exe"), Assert.Single(pair.Value));
        }

        [Fact]
        public void OuptutDiffAsHTML_WritesEachTableWithBothNamesInTheTitle()
        {
            Dictionary<IComponent, List<IComponent>> dicVersionDiff = new Dictionary<IComponent, List<IComponent>>
            {
                { TestData.Component(m_repository, "NIC_DRV_WIN_1.10.0.exe"), new List<IComponent> { TestData.Component(m_repository, "NIC_DRV_WIN_1.9.2.exe") } }
            };
            List<IComponent> lstAdded = new List<IComponent> { TestData.Component(m_repository, "VIDEO_DRV_WIN_2.0.exe") };
            List<IComponent> lstRemoved = new List<IComponent> { TestData.Component(m_repository, "RAID_DRV_LIN_5.2.0.bin") };
            List<IComponent> lstHashDiff = new List<IComponent> { TestData.Component(m_repository, "NIC_FW_WIN_3.0.1.exe") };
            string strFile = Path.Combine(TestData.NewFolder(), "reports", "diff.html");
            // The reports folder of the target path is never created by the test.
            Assert.Equal(eStatus.Success, TestData.Controller.OuptutDiffAsHTML("January", "March", lstAdded, lstRemoved, lstHashDiff, dicVersionDiff, strFile).Status);

            string strHtml = File.ReadAllText(strFile);
            Assert.Matches("(?s)<title>.*January.*March.*</title>", strHtml);
            foreach (string strText in new[] { "Version Differences", "Hash Differences", "Removed Components", "Added Components",
                "NIC_DRV_WIN_1.10.0.exe", "NIC_DRV_WIN_1.9.2.exe", "VIDEO_DRV_WIN_2.0.exe", "RAID_DRV_LIN_5.2.0.bin", "NIC_FW_WIN_3.0.1.exe" })
            {
                Assert.Contains(strText, strHtml);
            }

            string strCurrentDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = TestData.NewFolder();
            try
            {
                // With null lists and a null path, the report is written as diff.html in the
                // current directory, which is why the test first switches to an empty folder.
                Assert.Equal(eStatus.Success, TestData.Controller.OuptutDiffAsHTML("January", "March", lstAdded, null, null, null, null).Status);
                Assert.Contains("VIDEO_DRV_WIN_2.0.exe", File.ReadAllText("diff.html"));
            }
            finally
            {
                // Environment.CurrentDirectory is shared by the whole process, so it is put back
                // even when an assertion fails.
                Environment.CurrentDirectory = strCurrentDirectory;
            }
        }

        [Fact]
        public void ValidateBundlesAreSuitableForSUUExport_FlagsABundleWithoutPlatforms()
        {
            IBundle withoutPlatforms = null;
            // A freshly added Windows bundle has no platforms, unlike B-WIN-1.
            TestData.Controller.AddNewWindowsBundle(m_repository, ref withoutPlatforms);
            IBundle bundle = TestData.Bundle(m_repository, "B-WIN-1");
            Dictionary<IBundle, IBundleValidation> dicReports = null;
            Assert.Equal(eStatus.Success, TestData.Controller.ValidateBundlesAreSuitableForSUUExport(new List<IBundle> { bundle, withoutPlatforms }, ref dicReports).Status);

            Assert.Equal(2, dicReports.Count);
            Assert.False(dicReports[bundle].ValidationResults.ContainsKey(eValidationState.ISSUE_SUU_BUNDLE_REFERENCES_NO_PLATFORMS));
            Assert.True(dicReports[withoutPlatforms].ValidationResults.ContainsKey(eValidationState.ISSUE_SUU_BUNDLE_REFERENCES_NO_PLATFORMS));
        }

        [Fact]
        public void CreateSUURepository_MakesOneBundlePerOSTypeAndPlatformWithTheNewestComponents()
        {
            IRepository suuRepository = null;
            Dictionary<IBundle, IBundleValidation> dicReports = null;
            // The three bundles yield three reports but only two bundles, one per OS type and
            // platform, because the two Windows bundles merge.
            Assert.Equal(eStatus.Success, TestData.Controller.CreateSUURepository(new List<IBundle>(m_repository.Bundles), ref suuRepository, ref dicReports).Status);

            Assert.Equal(3, dicReports.Count);
            Assert.StartsWith("This is a SUU catalog", suuRepository.Description);
            Assert.Equal(new[] { "Repository Manager generated SUU Bundle : PowerNode R710 (LIN)", "Repository Manager generated SUU Bundle : PowerNode R710 (WIN)" },
                suuRepository.Bundles.Select(bundle => bundle.Name).OrderBy(strName => strName));
            Assert.All(suuRepository.Bundles, bundle => Assert.Equal("2.0", bundle.Version));
            // The merged Windows bundle keeps only the newest NIC driver, 1.10.0, plus the
            // firmware.
            Assert.Equal(new[] { "NIC_DRV_WIN_1.10.0.exe", "NIC_FW_WIN_3.0.1.exe" }, TestData.FileNames(suuRepository.Bundles.Single(bundle => bundle.OSType == "WIN").Components));
            Assert.Equal(new[] { "RAID_DRV_LIN_5.2.0.bin" }, TestData.FileNames(suuRepository.Bundles.Single(bundle => bundle.OSType == "LIN").Components));
        }

        private static string[] FileNamesIn(string strFolder)
        {
            // Ordinal comparison keeps the order independent of the current culture.
            return Directory.GetFiles(strFolder).Select(Path.GetFileName).OrderBy(strName => strName, StringComparer.Ordinal).ToArray();
        }

        private static string FileHash(string strFile)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Each byte becomes two lowercase hex digits, so the result has 32 characters in
                // the form the catalog holds, and the Replace in the hash test can find it.
                return string.Concat(md5.ComputeHash(File.ReadAllBytes(strFile)).Select(b => b.ToString("x2")));
            }
        }
    }
}
