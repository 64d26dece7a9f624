using MFiles.Extensibility.ExternalRepositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalmeTro.ExternalConnector.SQLDatabase.ExtensionMethods
{
    // Extension methods for working with external folder identities.
    static class FolderIdentityExtensionMethods
    {
        // Returns the folder identities for the hierarchy of the given parent and child.
        internal static FolderIdentity[] GetFolderIdentities(
            this FolderIdentity parent,
            string child = null
        )
        {
            // Split our parameter into components and construct each possible virtual path.
            var parents = parent.Id
                .Split("\\".ToCharArray())
                .ToArray();

            var folderIdentities = new List<FolderIdentity>();

            // Adds each prefix, longest first: "A\B\C" gives "A\B\C", "A\B", "A".
            for (var i = parents.Length; i > 0; i--)
            {
                folderIdentities.Add(
                    new FolderIdentity(
                        string.Join("\\", parents, 0, i)
                    )
                );
            }

            // Reversed so the root comes first and each entry contains the one before it.
            folderIdentities.Reverse();

            // Add our child if we have one.
            if (child != null)
            {
                // Joined to the full parent id, so the child is always last and deepest.
                folderIdentities.Add(
                    new FolderIdentity(
                        parent.Id + "\\" + child
                    )
                );
            }

            return folderIdentities.ToArray();
        }
    }
}
