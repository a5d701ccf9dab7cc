/*
 * Data contracts for market exchanges: category lists, resource requests and paged resource
 * responses, single resource items, collections of preloaded items, and subject and evaluation
 * lists. Members serialize under their own names. ResourceView reads ResourceResponse and
 * ResourceInfo when it pages and displays items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using AppMarket.Helpers;
using System.Windows.Controls;
namespace AppMarket
{
    [DataContract]
    public class EvaluationItem
    {
        [DataMember]
        public string SubjectImgStr;
        [DataMember]
        public int CommentNumbers;
        [DataMember]
        public ObservableCollection<ResourceInfo> ResourceInfos;
        [DataMember]
        public int ReadNumbers;
        [DataMember]
        public string EvaluationName;
        [DataMember]
        public string Date;
        [DataMember]
        public string Des;
        [DataMember]
        public string Intro;
        [DataMember]
        public string EvaluateID; 

    }
    [DataContract]
    public class CategoryItem
    {
        [DataMember]
        public  string       name
        {
            get;set;
        }
        [DataMember]
        public int id
        {
            get;
            set;
        }
        [DataMember]
        public int num
        {
            get;
            set;
        }
        [DataMember]
        public string search
        {
            get;
            set;
        }
        [DataMember]
        public string icon
        {
            get;
            set;
        }
        [DataMember]
        public int subcatnum
        {
            get;
            set;
        }
    }

    [DataContract]
    public class CategoryReqonse
    {
        [DataMember]
        public  int errcode
        {
            get;set;
        }
        [DataMember]
        public int update
        {
            get;
            set;
        }
        [DataMember]
        public string servicedate
        {
            get;
            set;
        }
        [DataMember]
        public CategoryItem[] items
        {
            get;
            set;

        }

    }
    [DataContract]
    public class ResourceRequest
    {
        [DataMember]
        public int version;
        [DataMember]
        public int optype;
        [DataMember]
        public int type;
        [DataMember]
        public int free ;
        [DataMember]
        public int index;
        [DataMember]
        public int count;
        [DataMember]
        public string search;
    }
    /// <summary>
    /// index is the offset of the first item held, and maxcount is the total reported by the
    /// server. ResourceView treats index plus the resourceinfo length reaching maxcount as the end
    /// of paging, and it grows resourceinfo in place as pages arrive.
    /// </summary>
    [DataContract]
    public class ResourceResponse
    {
        [DataMember]
        public int errcode;
        [DataMember]
        public int maxcount;

        [DataMember]
        public int index;
        [DataMember]
        public string update;
        [DataMember]
        public ResourceInfo[] resourceinfo;

    }
    [DataContract]
    public class URLInfo
    {
        [DataMember]
        public string url;
        [DataMember]
        public int preferred;
        [DataMember]
        public string desc;
    }
    [DataContract]
    public class ResourceInfo
    {
        /// <summary>
        /// Keys m_setExistsID in ResourceView and forms part of the click stat ID.
        /// </summary>
        [DataMember]
        public ulong id;
        [DataMember]
        public int level;
        [DataMember]
        public string appid;
        [DataMember]
        public string publisher;
        [DataMember]
        public string name;
        [DataMember]
        public string version;
        [DataMember]
        public string size;
        /// <summary>
        /// Raw server value; ResourceView remaps it before display, so its codes differ from the
        /// item's m_nFree.
        /// </summary>
        [DataMember]
        public int free;
        [DataMember]
        public string price;
        [DataMember]
        public string picurl;
        [DataMember]
        public string system;
        [DataMember]
        public int language;
        [DataMember]
        public string subdesc;

        /// <summary>
        /// Not marked DataMember, so deserialization leaves it at Visibility.Visible, the enum's
        /// zero value; ResourceView copies it only for the first "re" item.
        /// </summary>
        public System.Windows.Visibility IsShouFa;
    }
    /// <summary>
    /// Adds no members and only gives ResourceInfo a separate contract type.
    /// </summary>
    [DataContract]
    public class ShouFaResource : ResourceInfo
    {
    }
    [DataContract]
    public class SubjectList
    {
        [DataMember]
        public ObservableCollection<Subject> app;
        [DataMember]
        public ObservableCollection<Subject> game;
    }

    [DataContract]
    public class Data
    {
        [DataMember]
        public List<AppCollects> resInfo;
        [DataMember]
        public List<Subject> subInfo;
        [DataMember]
        public SubjectList SubjectList;
    }
    [DataContract]
    public class AppCollects
    {
        [DataMember]
        public int type;
        [DataMember]
        public bool app;
        /// <summary>
        /// ResourceView shows these as preloaded items instead of sending a first request.
        /// </summary>
        [DataMember]
        public ResourceInfo[] infos;

    }
}
