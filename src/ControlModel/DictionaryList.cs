/*
 * Defines the report dictionaries as data-contract types. A DictionaryList is a model control
 * holding an ordered collection of items, each with a code, a description and an active flag.
 * ReportMetaData gathers the dictionaries of one report. The constructors create the collections,
 * so an object built in code never starts with a null Items or Dictionarys.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace torbetra.Common.ControlModel
{
    public delegate void AddListHandler(object sender, MetaDataListAddedEventArgs e);

    public class MetaDataListAddedEventArgs : EventArgs
    {
        public DictionaryList newItem;
    }

    /// <summary>
    /// A dictionary of the report: the items a combo box or a list cell offers.
    /// </summary>
    [DataContract]
    public class DictionaryList : BaseControl
    {
        [DataMember]
        [Browsable(false)]
        public DictionaryListItemCollection Items { get; set; }

        public event AddListHandler ListRemoving;

        public DictionaryList()
        {
            // Data-contract deserialization does not run constructors, so this default covers
            // objects built in code only; a deserialized list gets Items solely from its data.
            Items = new DictionaryListItemCollection();
        }

        [Browsable(false)]
        protected override String TemplateName { get { return "Dictionary_{0}"; } }

        [Browsable(false)]
        protected override string TemplateCaption { get { return "Dictionary {0}"; } }
    }

    [DataContract]
    public class DictionaryListItem
    {
        public static string Code_tag = "Code";
        public static string Description_tag = "Description";
        public static string Active_tag = "Active";

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool Active { get; set; }

        /// <summary>
        /// A combo box shows an item through ToString, so the user sees the description. Code is
        /// what identifies the item: the combo editor matches a saved value by its code, and a list
        /// cell offers the codes.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }

    [Serializable]
    public class DictionaryListItemCollection : Collection<DictionaryListItem>
    {
    }

    /// <summary>
    /// The dictionaries of a report.
    /// </summary>
    [Serializable]
    public class DictionaryCollection : Collection<BaseControl>
    {
    }

    /// <summary>
    /// Report-wide data: the dictionaries.
    /// </summary>
    [DataContract]
    public class ReportMetaData
    {
        [DataMember]
        public DictionaryCollection Dictionarys { get; set; }

        public event AddListHandler ListAdded;

        public ReportMetaData()
        {
            Dictionarys = new DictionaryCollection();
        }
    }
}
