using System.Collections.Generic;
using IBuilder.Properties;

namespace IBuilder.Data.Config
{
    /// <summary>The program's settings, kept as XML in the data folder.</summary>
    public class AppConfig
    {
        public List<PackageItem> PackageItems { get; set; } = new List<PackageItem>();

        /// <summary>The preorder index of the tree node selected on closing; 0 is the root.</summary>
        public int SelectedNode { get; set; }

        /// <summary>The repackager's scan filters, one folder or key a line.</summary>
        public string FileFilters { get; set; } = Resources.ffilters;
        public string RegistryFilters { get; set; } = Resources.rfilters;

        /// <summary>
        /// The name, or "name #N" with the lowest free N from 2, so that no other package in the
        /// list has it (compared ignoring case). package is the one being named, skipped.
        /// </summary>
        public string NewPackageName(string name, Package package)
        {
            return UniqueName(name, n => PackageItems.Exists(p => p.Package != package && string.Compare(p.Package != null ? p.Package.Name : p.Name, n, true) == 0));
        }

        /// <summary>The same rule for a feature's name among the package's other features.</summary>
        public string NewFeatureName(string name, Package package, FeatureItem feature)
        {
            return UniqueName(name, n => package.Features.Exists(f => f != feature && string.Compare(f.Name, n, true) == 0));
        }

        static string UniqueName(string name, System.Predicate<string> taken)
        {
            string result = name;
            for (int i = 2; taken(result); i++)
                result = string.Format("{0} #{1}", name, i);
            return result;
        }
    }
}
