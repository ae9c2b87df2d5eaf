/*
 * Static helpers for the repository object model: they map between bundles and components, merge
 * or build repository DataSets, strip directory information from a repository, and look up
 * entities by ID. The lookup methods each cast the IRepository to a concrete Repository and filter
 * one of its collections by a string key, and IsIDUnique combines all four of them with the
 * repository's own ID. The list conversions cast interface items to concrete Bundle or Component
 * types, so passing other implementations raises InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RepositoryController.Objects;
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;
using Utilities;
using Utilities.PDK;
using Interfaces.Applications.Objects;


namespace RepositoryController
{
  static class RepositoryControllerUtilities
    {
        
      /// <summary>
      /// "flattens" a list of bundles to a list of components that the bundles contain. Discards duplicates.
      /// </summary>
      public static List<IComponent> BundlesListToComponentList(List<IBundle> lstBundles)
      {
          // Duplicates are found with List.Contains, so the component's Equals decides what counts
          // as the same item, and first-seen order is kept. For example, bundles A{c1,c2} and
          // B{c2,c3} give [c1,c2,c3].
          List<IComponent> retList = new List<IComponent>();
          Bundle curBundle;
          foreach (IBundle curIBundle in lstBundles)
          {
              // Throws InvalidCastException if an item is an IBundle that is not a Bundle.
              curBundle = (Bundle)curIBundle;
              foreach (IComponent curComp in curBundle.Components)
              {
                  if (!(retList.Contains(curComp)))
                  {
                      retList.Add(curComp);
                  }
              }
          }

          return retList;
      }

      /// <summary>
      /// Reverse of BundlesListToComponentList: gathers every bundle listed in any given
      /// component's Bundles, without duplicates and in first-seen order. An empty input list gives
      /// an empty result.
      /// </summary>
      static public List<IBundle> ComponentsListToBundlesList(List<IComponent> lstComponents)
      {
          List<IBundle> retList = new List<IBundle>();
          Component curComp;
          foreach (IComponent curIComponent in lstComponents)
          {
              curComp = (Component)curIComponent;
              foreach (Bundle curBundle in curComp.Bundles)
              {
                  if (!(retList.Contains(curBundle)))
                  {
                      retList.Add(curBundle);
                  }
              }
          }
          return retList;
      }
      
      
      /// <summary>
      /// Returns the DataSet of merged repositories 
      /// </summary>
      /// <returns>DataSet</returns>
      static public DataSet MergeRepoDataSets(DataSet dsRepo1, DataSet dsRepo2)
      {
          // If exactly one input is null, the other is returned as the same instance rather than
          // merged. If both are null, the result is null. Only when both are present does
          // TableOperations build a merged DataSet.
          DataSet dsRetRepo = null;

          if(dsRepo1 == null)
          {
            dsRetRepo = dsRepo2;
          }
          else if(dsRepo2 == null)
          {
            dsRetRepo = dsRepo1;
          }
          else
          {
            dsRetRepo = TableOperations.MergeDataSet(dsRepo1, dsRepo2, true);
          }
          return dsRetRepo;
      }

      /// <summary>
      /// Creates an empty dataset for a repository.  This should be a consistent repository dataset
      /// since it includes Bundles, Component, FileInfo, InventoryColumns, and CatalogInfo tables
      /// and the associated Constraints.
      /// </summary>
      static public DataSet CreateNewEmptyRepositoryDataSet(string strRepositoryName)
      {
          //Create a new empty dataset
          DataSet dsRepo = new DataSet();

          //Add Bundles, with DevBundles as a child table
          PDKTableRelations.AddDefaultBundleTablesToDataSet(PDKTableRelations.BundlesTableName, ref dsRepo);

          //Add Components, with SupportedOS and SupportedLanguages tables attached
          PDKTableRelations.AddDefaultComponentTablesToDataSet(PDKTableRelations.FileInfoTableName, ref dsRepo);

          //Add CatalogInfo table to dsRepo
          PDKTableRelations.AddCatalogInfoToDataSet(strRepositoryName, null, PDKTableRelations.BundlesTableName, PDKTableRelations.FileInfoTableName, Guid.NewGuid().ToString(), null, PDKUtilities.GetPdkFormattedCurrentTime(), null, ref dsRepo);

          PDKTableRelations.AddDefaultInvColTableToDataSet(ref dsRepo);

          // Each call stamps the catalog info with a new GUID and the current time, so two empty
          // repositories created this way still differ in those values.
          return dsRepo;
      }

      /// <summary>
      /// Changes the repository's components and bundles in place: every component's SubFileLibDir
      /// is cleared, and each bundle path is cut to its file name. For example, "lib/x/b1.xml"
      /// becomes "b1.xml". The ref parameter itself is never reassigned.
      /// </summary>
      public static void FlattenRepositoryFileStructure(ref Repository repo)
      {
          List<IComponent> lstIComponents = new List<IComponent>(repo.Components);
          List<Component> lstComponents = lstIComponents.ConvertAll(TypeConverter.ArbitraryCast<IComponent, Component>());
          foreach(Component curComponent in lstComponents)
          {
              curComponent.SubFileLibDir = "";
          }
          
          List<IBundle> lstIBundles = new List<IBundle>(repo.Bundles);
          List<Bundle> lstBundles = lstIBundles.ConvertAll(TypeConverter.ArbitraryCast<IBundle, Bundle>());
          foreach(Bundle curBundle in lstBundles)
          {
              curBundle.Path = Path.GetFileName(curBundle.Path);
          }

      }

      /// <summary>
      /// Returns a list rather than a single bundle, so the result is empty when nothing matches
      /// and holds several items if IDs repeat. Callers such as IsIDUnique only test Count.
      /// </summary>
      public static List<IBundle> GetBundleByID(string strBundleID, IRepository repository)
      {
          Repository repo = (Repository)repository;
          var bundles = from bundle in repo.Bundles
                           where bundle.ID == strBundleID
                           select bundle;
          List<IBundle> retBundles = new List<IBundle>(bundles);
          return retBundles;
          
      }

      /// <summary>
      /// Components are matched on ReleaseID, not on a general ID property.
      /// </summary>
      public static List<IComponent> GetComponentByID(string strComponentReleaseID, IRepository repository)
      {
          Repository repo = (Repository)repository;
          var components = from component in repo.Components
                        where component.ReleaseID == strComponentReleaseID
                        select component;
          List<IComponent> retComponents = new List<IComponent>(components);
          return retComponents;
      }

      public static List<IDevice> GetDeviceByID(string strDeviceID, IRepository repository)
      {
          Repository repo = (Repository)repository;
          var devices = from device in repo.Devices
                           where device.ID == strDeviceID
                           select device;
          List<IDevice> retDevices = new List<IDevice>(devices);
          return retDevices;
      }

      /// <summary>
      /// Platforms are matched on BiosID.
      /// </summary>
      public static List<IPlatform> GetPlatformByID(string strPlatformBiosID, IRepository repository)
      {
          Repository repo = (Repository)repository;
          var platforms = from platform in repo.Platforms
                           where platform.BiosID == strPlatformBiosID
                           select platform;
          List<IPlatform> retPlatforms = new List<IPlatform>(platforms);
          return retPlatforms;
      }

      /// <summary>
      /// An ID counts as unique only if it differs from the repository ID and matches no bundle ID,
      /// component release ID, device ID or platform BIOS ID. Every check runs even after an
      /// earlier one has found a match. A null strID throws NullReferenceException when Equals is
      /// called.
      /// </summary>
      public static bool IsIDUnique(string strID, Repository repository)
      {
          bool bUnique = true;
          
          //check if the repository uses strID
          if(strID.Equals(repository.ID))
          {
              bUnique = false;
          }

          List<IBundle> matchingBundles = GetBundleByID(strID, repository);
          if(matchingBundles.Count > 0)
          {
              bUnique = false;
          }

          List<IComponent> matchingComponents = GetComponentByID(strID, repository);
          if(matchingComponents.Count > 0)
          {
              bUnique = false;
          }

          List<IDevice> matchingDevices = GetDeviceByID(strID, repository);
          if(matchingDevices.Count > 0)
          {
              bUnique = false;
          }

          List<IPlatform> matchingPlatforms = GetPlatformByID(strID, repository);
          if(matchingPlatforms.Count > 0)
          {
              bUnique = false;
          }

          return bUnique;
      }
    }
}
