using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Utilities.PDK;

namespace Writers
{
    /// <summary>
    /// Reads an update package: a zip archive holding package.xml, catalog-format XML about its component.
    /// </summary>
    public class DUPAddition
    {
        private const string PACKAGE_XML = "package.xml";

        /// <summary>
        /// The package's catalog data in the default schema, its component's FileName the package's file
        /// name, baseLocation its folder and MD5Hash the file's; null when the file is no such package.
        /// </summary>
        public DataSet Read(string strDupPath)
        {
            DataSet dsData = PDKTableRelations.CreateDefaultDataSet();
            try
            {
                using (ZipArchive zipArchive = ZipFile.OpenRead(strDupPath))
                {
                    ZipArchiveEntry entry = zipArchive.GetEntry(PACKAGE_XML);
                    if (entry == null)
                    {
                        return null;
                    }
                    using (Stream stream = entry.Open())
                    {
                        dsData.ReadXml(stream, XmlReadMode.IgnoreSchema);
                    }
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }

            string strMD5Hash;
            using (MD5 md5 = MD5.Create())
            using (FileStream fsPackage = File.OpenRead(strDupPath))
            {
                strMD5Hash = BitConverter.ToString(md5.ComputeHash(fsPackage)).Replace("-", "").ToLowerInvariant();
            }

            DataTable dtFileInfo = dsData.Tables[PDKTableRelations.FileInfoTableName];
            foreach (DataRow drFileInfo in dtFileInfo.Rows)
            {
                drFileInfo["baseLocation"] = Path.GetDirectoryName(Path.GetFullPath(strDupPath));
                drFileInfo["MD5Hash"] = strMD5Hash;
                drFileInfo["SubFileLibDir"] = "";
            }
            if (dtFileInfo.Rows.Count == 1)
            {
                dtFileInfo.Rows[0]["FileName"] = Path.GetFileName(strDupPath);
            }
            return dsData;
        }
    }
}
