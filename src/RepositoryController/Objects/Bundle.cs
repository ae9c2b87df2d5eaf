/*
 * Abstract base for bundles that wrap a DataRow. Subclasses implement the IBundle members, while
 * this class defines identity. Two bundles are equal when they wrap the same DataRow instance, and
 * a bundle also equals that DataRow itself. The implicit conversion lets a bundle stand wherever a
 * DataRow is expected, and the hash comes from a key built from the row.
 */
using System;
using System.Collections.Generic;
using System.Data;

using RepositoryController.Objects;
using Interfaces.Applications.Objects;
using Utilities.PDK;

namespace RepositoryController.Objects
{
   abstract class Bundle : DataRowWrapper, IBundle
   {
      public abstract bool AddComponent(IComponent componentToAdd);

      public abstract bool RemoveComponent(IComponent componentToRemove);

      public abstract bool AddPlatform(IPlatform platformToAdd);

      public abstract bool RemovePlatform(IPlatform platformToRemove);

      public abstract void AddPlatforms(System.Collections.Generic.ICollection<IPlatform> platformsToAdd);

      public abstract void RemovePlatforms(System.Collections.Generic.ICollection<IPlatform> platformsToRemove);

      public abstract bool AddOperatingSystem(IOperatingSystem operatingSystemToAdd);
      
      public abstract void AddOperatingSystems(System.Collections.Generic.ICollection<IOperatingSystem> operatingSystemsToAdd);
      
      public abstract bool RemoveOperatingSystem(IOperatingSystem operatingSystemToRemove);
      
      public abstract void RemoveOperatingSystems(System.Collections.Generic.ICollection<IOperatingSystem> operatingSystemsToRemove);

      public abstract ICollection<IOperatingSystem> OperatingSystems { get; }

      public abstract ICollection<IPlatform> Platforms { get; }

      public abstract ICollection<IComponent> Components { get; }

      public abstract string Name { get; set; }
      
      public abstract string ID { get; set; }

      public abstract string Description { get; set; }

      public abstract string Date { get; }

      public abstract string Version { get; set; }
      
      public abstract string OSType { get; }    

      public abstract string Path { get; set; }

      /// <summary>
      /// A null bundle converts to a null DataRow instead of throwing.
      /// </summary>
      public static implicit operator DataRow(Bundle bundle)
      {
          DataRow drResult = null;

          if (bundle != null)
          {
              drResult = bundle.GetDataRow();
          }

          return drResult;
      }

      public override bool Equals(object obj)
      {
          if (null != (obj as Bundle))
          {
              Bundle bundleObj = obj as Bundle;
              // DataRow does not overload ==, so this compares row references, not row contents.
              // Two bundles built over copies of the same data are not equal.
              if (GetDataRow() == bundleObj.GetDataRow())
              {
                  return true;
              }
              else
              {
                  return false;
              }
          }
          else if (obj is DataRow)
          {
              // Lets a bundle be compared directly with the row it wraps, as in
              // bundle.Equals(row).
              DataRow drObj = obj as DataRow;
              if (GetDataRow() == drObj)
              {
                  return true;
              }
              else
              {
                  return false;
              }
          }
          else
          {
              // Anything else falls back to Object.Equals, which is reference equality because
              // DataRowWrapper does not override it.
              return base.Equals(obj);
          }
      }

      /// <summary>
      /// Makes == agree with Equals for two bundles. The casts to object in the checks below keep
      /// them from calling this operator again.
      /// </summary>
      public static bool operator ==(Bundle a, Bundle b)
      {
          // If both are null, or both are same instance, return true.
          if (System.Object.ReferenceEquals(a, b))
              return true;

          // If one is null, but not both, return false.
          if ((object)a == null && (object)b == null)
          {
              return true;
          }
          else if ((object)a == null || (object)b == null)
          {
              return false;
          }

          // Distinct bundle objects are equal here only when they share one DataRow instance.
          if (System.Object.ReferenceEquals(a.GetDataRow(), b.GetDataRow()))
          {
              return true;
          }
          
          return false; 
      }

      public static bool operator !=(Bundle a, Bundle b)
      {
         return !(a == b);
      }

      /// <summary>
      /// Equal bundles share one row, so hashing a key built from that row gives them the same hash
      /// code, as dictionaries and sets need.
      /// </summary>
      public override int GetHashCode()
      {
          string strRowHash = PDKVersioningUtilities.MakeHashKey(this.GetDataRow());
          return strRowHash.GetHashCode();
      }
   }
}
