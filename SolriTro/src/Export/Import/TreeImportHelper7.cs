using System.Collections.Generic;
using System.Linq;
using LorvoDex.Entities;
using log4net;
using OldGroupDetailDTO = SS7Contracts.Entities.GroupDetailDTO;
using OldGroupItemDTO = SS7Contracts.Entities.GroupItemDTO;

namespace SolriTro.Export.Import
{
    /// <summary>
    /// One group of the Valvavel 7 group tree and what it became in this installation: a site, a user group and maybe a media library folder
    /// </summary>
    public class TreeImportHelper7
    {
        protected static ILog log = LogManager.GetLogger(typeof(TreeImportHelper7));

        public OldGroupDetailDTO OldGroupData { get; set; }
        public TreeImportHelper7 OldParent { get; private set; }
        public List<TreeImportHelper7> OldChildren { get; private set; }
        public bool DetectedAsSite { get; set; }
        public bool ReplaceRootSite { get; set; }
        public SiteDetailDTO NewOwnerSite { get; set; }
        public GroupDetailDTO NewMatchingUserGroup { get; set; }
        public FolderDetailDTO NewMatchingMediaLibraryFolder { get; set; }

        public static TreeImportHelper7 Create(OldGroupDetailDTO oldGroup, TreeImportHelper7 parent, List<int> detectedSiteIds)
        {
            TreeImportHelper7 node = new TreeImportHelper7();
            node.OldGroupData = oldGroup;
            node.OldParent = parent;
            node.OldChildren = new List<TreeImportHelper7>();
            node.DetectedAsSite = detectedSiteIds.Contains(oldGroup.ID);
            if (parent != null)
            {
                parent.OldChildren.Add(node);
            }
            return node;
        }

        public void PrintStructureToLog()
        {
            log.Info(new string(' ', Depth() * 2) + OldGroupData.Name + (DetectedAsSite ? " (site " : " (group ") + OldGroupData.ID
                + ") -> site " + (NewOwnerSite == null ? "-" : NewOwnerSite.ID.ToString())
                + ", group " + (NewMatchingUserGroup == null ? "-" : NewMatchingUserGroup.ID.ToString())
                + ", folder " + (NewMatchingMediaLibraryFolder == null ? "-" : NewMatchingMediaLibraryFolder.ID.ToString()));
            OldChildren.ForEach(a => a.PrintStructureToLog());
        }

        /// <summary>
        /// The new site of the old group, or null when the group is not in the tree
        /// </summary>
        public SiteDetailDTO FindSiteOwner(OldGroupItemDTO oldGroup)
        {
            TreeImportHelper7 node = oldGroup == null ? null : Find(oldGroup.ID);
            return node == null ? null : node.NewOwnerSite;
        }

        /// <summary>
        /// Points the old groups at their new user groups and shares the item to the other sites the groups belong to
        /// </summary>
        public void UpdateGroupIds(List<OldGroupItemDTO> oldGroups, BaseDetailDTO baseDetail)
        {
            List<SiteDetailDTO> sites = new List<SiteDetailDTO>();
            foreach (OldGroupItemDTO group in oldGroups)
            {
                TreeImportHelper7 node = Find(group.ID);
                if (node == null || node.NewMatchingUserGroup == null)
                {
                    log.Warn("Found no new user group for group " + group.Name);
                    continue;
                }
                group.ID = node.NewMatchingUserGroup.ID;
                sites.Add(node.NewOwnerSite);
            }
            if (baseDetail != null)
            {
                baseDetail.SharedToTheseSites = sites.Where(a => baseDetail.SiteOwner == null || a.ID != baseDetail.SiteOwner.ID)
                    .Select(a => a.ID).Distinct().Select(id => new SiteItemDTO(id) { Name = sites.First(a => a.ID == id).Name }).ToList();
            }
        }

        /// <summary>
        /// Keeps the old groups shown in the media library, pointed at their new media library folders, which replace the given folders
        /// </summary>
        public void UpdateMediaLibraryFolderIds(List<OldGroupItemDTO> oldGroups, List<FolderItemDTO> folders)
        {
            oldGroups.RemoveAll(a => { TreeImportHelper7 node = Find(a.ID); return node == null || !node.OldGroupData.ShowInMediaLibrary || node.NewMatchingMediaLibraryFolder == null; });
            oldGroups.ForEach(a => a.ID = Find(a.ID).NewMatchingMediaLibraryFolder.ID);
            folders.Clear();
            folders.AddRange(oldGroups.Select(a => new FolderItemDTO(a.ID) { Name = a.Name }));
        }

        private TreeImportHelper7 Find(int oldId)
        {
            return OldGroupData.ID == oldId ? this : OldChildren.Select(a => a.Find(oldId)).FirstOrDefault(a => a != null);
        }

        private int Depth()
        {
            return OldParent == null ? 0 : OldParent.Depth() + 1;
        }
    }
}
