/*
 * Full contract for a folder. It covers identity and description, the parent, a data-source flag,
 * group permissions, path, an attached media item, current and maximum size, the shared detail
 * block, a folder type, child folders, and podcast and subsite-sharing flags. Members 1 to 12 are
 * required and the rest optional, and Order skips 15. The parameterless constructor only prepares
 * empty permission and child lists and an empty detail block, while the long constructor stores
 * whatever references it is given.
 */
using System;
using System.Collections.Generic;
using LorvoDex.Interfaces;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class FolderDetailDTO : IDetailDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public Int32 ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public String Name { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public String Description { get; set; }

        /// <summary>
        /// Parent is an item-level contract, so the tree links upward through Parent and downward
        /// through Children.
        /// </summary>
        [DataMember(Order = 4, IsRequired = true)]
        public FolderItemDTO Parent { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public Boolean IsDataSource { get; set; }        

        [DataMember(Order = 6, IsRequired = true)]
        public List<FolderPermissionDTO> FolderPermissions { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public String Path { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public MediaItemDTO FolderMediaItem { get; set; }

        /// <summary>
        /// Size and MaxSize are 64-bit, so values past about 2.1 billion fit; nothing in this class
        /// checks Size against MaxSize.
        /// </summary>
        [DataMember(Order = 9, IsRequired = true)]
        public Int64 Size { get; set; }

        [DataMember(Order = 10, IsRequired = true)]
        public Int64 MaxSize { get; set; }

        [DataMember(Order = 11, IsRequired = true)]
        public BaseDetailDTO BaseDetail { get; set; }

        [DataMember(Order = 12, IsRequired = true)]
        public FolderTypes Type { get; set; }

        [DataMember(Order = 13, IsRequired = false)]
        public List<FolderItemDTO> Children { get; set; }

        [DataMember(Order = 14, IsRequired = false)]
        public Boolean PublishAsPodcast { get; set; }

        [DataMember(Order = 16, IsRequired = false)]
        public Boolean SharedToSubsites { get; set; }

        /// <summary>
        /// The serializer skips this constructor, so these defaults apply only to objects built in
        /// code.
        /// </summary>
        public FolderDetailDTO() { FolderPermissions = new List<FolderPermissionDTO>(); BaseDetail = new BaseDetailDTO(); Children = new List<FolderItemDTO>(); }
        /// <summary>
        /// Parameter names match the properties, hence the this. qualifier on every assignment
        /// except ID and Name.
        /// </summary>
        public FolderDetailDTO(Int32 id, String name, String Description, String Path, FolderItemDTO Parent, Boolean IsDataSource, BaseDetailDTO BaseDetail, List<FolderPermissionDTO> FolderPermissions, MediaItemDTO FolderMediaItem, Int64 Size, Int64 MaxSize, FolderTypes Type, List<FolderItemDTO> Children, Boolean PublishAsPodcast, Boolean SharedToSubsites) 
        { 
            ID = id; Name = name; 
            this.Path = Path; this.Description = Description; this.Parent = Parent; 
            this.IsDataSource = IsDataSource; this.BaseDetail = BaseDetail; 
            this.FolderPermissions = FolderPermissions; this.FolderMediaItem = FolderMediaItem;
            this.Size = Size; this.MaxSize = MaxSize; this.Type = Type; this.Children = Children; this.PublishAsPodcast = PublishAsPodcast; this.SharedToSubsites = SharedToSubsites;        
        }
    }
}
