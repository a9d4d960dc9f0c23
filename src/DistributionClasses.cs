/*
 * Declares plain serializable data structs with public fields and no methods, where nested types
 * mirror nested objects: foldersType carries an array of folderType entries with a cursor and a
 * has_more flag, each folderType embeds a sharinginfoType, and userType gathers usernameType,
 * teamType, rootinfoType and tagType. Many structs reuse tagType to wrap a single tag string.
 * localFileType stands apart, pairing a local path with a cloud path plus int state fields.
 * Because all are structs, assignment copies them, so an array entry changes only when written
 * back through its index.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI; //UI
using System.Net.Sockets; 


/// <summary>
/// A default value has null strings and zero for type, state and updating, so code reading an entry
/// must allow for a null hash or path.
/// </summary>
[Serializable]
public struct localFileType {
        public int type;
        public int state;
        public string hash;
        public string name;
        public string modified_by;
		public string pathlocal;
		public string pathcloud;
	    public int updating;
}

[Serializable]
public struct autorizationTokenType {
        public string access_token;
        public string token_type;
        public string uid;
        public string account_id;
}

[Serializable]
public struct sharinginfoType {
        public bool read_only;
        public string shared_folder_id;
        public string parent_shared_folder_id;
        public string modified_by;
        public bool traverse_only;
        public bool no_access;
}
/// <summary>
/// Field names match the JSON keys, as LitJson maps by name; tag takes the ".tag" key, renamed where
/// the cloud listing is read.
/// </summary>
[Serializable]
public struct folderType{
        public string tag;
		public string name;
        public string path_lower;
        public string path_display;
        public string parent_shared_folder_id;
        public string id;
        public string client_modified;
        public string server_modified;
        public string rev;
        /// <summary>
        /// As an int this holds at most 2,147,483,647; larger values exceed its range.
        /// </summary>
        public int size;
        public string content_hash;
        public string shared_folder_id;
        public sharinginfoType sharing_info;
		public string localfilestate;
		public bool is_downloadable;
}

[Serializable]
public struct foldersType{
        /// <summary>
        /// In a default foldersType this array is null rather than empty, so check it before
        /// reading Length or looping.
        /// </summary>
        public folderType[] entries;
        public string cursor;
        public bool has_more;
}

[Serializable]
public struct tagType{
    public string tag;
}
[Serializable]
public struct sharedfoldersType{
        /// <summary>
        /// Holds the struct declared just below, which C# allows; a default value leaves the array
        /// null.
        /// </summary>
        public sharedfolderType[] entries;
}
/// <summary>
/// Spelled teemType here and used as owner_team by both shared-folder structs; teamType further
/// down is a separate struct with more fields.
/// </summary>
[Serializable]
public struct teemType{
        public string id;
        public string name;
}
[Serializable]
public struct policyType{ 
        public tagType member_policy;
        public tagType resolved_member_policy;
        public tagType acl_update_policy; 
        public tagType shared_link_policy; 
        public tagType viewer_info_policy;
}
/// <summary>
/// Has the same fields as folderinfoType below plus parent_folder_name, yet the two are distinct
/// types, so a value of one cannot be assigned to the other.
/// </summary>
[Serializable]
public struct sharedfolderType{
        public tagType access_type;
        public  bool is_inside_team_folder; 
        public  bool is_team_folder; 
        public  teemType owner_team; 
        public  string path_lower; 
        public  string name; 
        public  policyType policy;
        public  string preview_url; 
        public  string shared_folder_id;
        public  string time_invited; 
        public  tagType access_inheritance; 
        public  string parent_folder_name; 
}
[Serializable]
public struct folderinfoType{
        public tagType access_type;
        public  bool is_inside_team_folder;
        public  bool is_team_folder; 
        public  teemType owner_team; 
        public  string path_lower; 
        public  string name; 
        public  policyType policy;
        public  string preview_url; 
        public  string shared_folder_id;
        public  string time_invited; 
        public  tagType access_inheritance; 
}

[Serializable]
public struct ErrorLongpollType{
        public string error_summary;
        public tagType access_type;
}

[Serializable]
public struct changesType{
        public bool changes;
}

[Serializable]
public struct usernameType{
        public string given_name;     
        public string surname;
        public string familiar_name; 
        public string display_name;
        public string abbreviated_name;
}

[Serializable]
public struct sharingpoliciesType{
        public tagType shared_folder_member_policy;     
        public tagType shared_folder_join_policy;
        public tagType shared_link_create_policy; 
}
[Serializable]
public struct teamType{
        public string id;     
        public string name;
        public sharingpoliciesType sharing_policies;
        public tagType office_addin_policy; 
}

[Serializable]
public struct rootinfoType{
        /// <summary>
        /// Named like folderType.tag, so it follows the same tag mapping.
        /// </summary>
        public string tag;     
        public string root_namespace_id;
        public string home_namespace_id; 
}

[Serializable]
public struct userType{
        public string account_id;     
        public usernameType name;
        public string email;
        public bool email_verified;
        public string profile_photo_url;
        public bool disabled;
        public bool is_teammate;
        public string country;
        public string locale;
        public string referral_link;
        public teamType team;
        public string team_member_id;
        public bool is_paired;
        public tagType account_type;
        public rootinfoType root_info; 
}
