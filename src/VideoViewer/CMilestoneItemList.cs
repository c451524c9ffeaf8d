/*
 * Fills a sorted set with VideoOS configuration items of one kind. It walks the configuration tree
 * from all top-level items of that kind, or from one given parent, and goes down into servers,
 * folders and items of that same kind. The constructors choose a filter: none, a substring of the
 * item name, or a regex whose first successful capture group gives an item number. In folder mode
 * the walk first looks for one matching user-defined folder, then clears the set and fills it
 * again from that folder with no name filter. After each fill, NumberizeAllItems gives numbers to
 * the unnumbered entries, so GetItem can look entries up by number and GetOrdinalItem by object
 * id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VideoOS.Platform;
using System.Text.RegularExpressions;
using VideoOS.Platform.UI;
using System.Linq;

namespace VideoViewer
{
    /// <summary>
    /// Items sorted by their own CompareTo; SortedSet drops any new item that compares equal to one
    /// already held, so two numbered items with the same ordinal id, or two alphanumeric items with
    /// the same id and name, keep only the first added.
    /// </summary>
    class CMilestoneItemList:SortedSet<CMilestoneItemList.OrdinalItem>
    {
        /// <summary>
        /// An nOrdinalId above 0 marks a numbered entry. The value -1 (and 0 from the unfiltered
        /// walk) marks an entry that sorts after the numbered ones until NumberizeAllItems runs.
        /// </summary>
        public abstract class OrdinalItem:IComparable
        {
            public Item item;

            public int nOrdinalId;
            abstract public int CompareTo(Object obj);
            public OrdinalItem(Item item, int nOrdinalId)
            {
                this.item = item;
                this.nOrdinalId = nOrdinalId;
            }
        }
        public class NumberedItem:OrdinalItem
        {
            public NumberedItem(Item item, int nOrdinalId) : base(item, nOrdinalId) { }
            override public int CompareTo(Object obj)
            {
                // Orders by ordinal id, before unnumbered entries as AlphanumItem does, so a
                // NumberedItem with the same number as another entry is treated as a duplicate
                // and not added.
                OrdinalItem another = obj as OrdinalItem;
                // For example, 3 against 5 gives -2, so this entry goes first. 3 against an entry
                // with id -1 gives -3, so this entry also goes first.
                if (another.nOrdinalId > 0)
                    return this.nOrdinalId - another.nOrdinalId;
                else
                    return -this.nOrdinalId;
            }
        }
        public class AlphanumItem : OrdinalItem
        {
            /// <summary>
            /// The default of -1 marks the item as unnumbered until NumberizeAllItems gives it a
            /// number.
            /// </summary>
            public AlphanumItem(Item item, int nOrdinalId = -1) : base(item, nOrdinalId) { }
            override public int CompareTo(Object obj)
            {
                OrdinalItem another = obj as OrdinalItem;
                // Numbered entries (id > 0) come before unnumbered ones; two unnumbered entries,
                // or two with the same id, fall back to name order.
                if (this.nOrdinalId > 0)
                {
                    // For example, two entries with id 4 named "B" and "A" compare by name, so "A"
                    // goes first. Name.CompareTo uses the current culture's string order.
                    if (another.nOrdinalId > 0)
                        return this.nOrdinalId != another.nOrdinalId ? this.nOrdinalId - another.nOrdinalId : this.item.Name.CompareTo(another.item.Name);
                    else
                        return -this.nOrdinalId;
                }
                else
                {
                    // Returning the other entry's positive id puts this unnumbered entry after it.
                    if (another.nOrdinalId > 0)
                        return another.nOrdinalId;
                    else
                        return this.item.Name.CompareTo(another.item.Name);
                }
            }
        }
        /// <summary>
        /// Set only by the substring fill, where it is used only to skip the walk for an empty
        /// filter.
        /// </summary>
        int m_nFilterLength;
        /// <summary>
        /// Chooses the test in the substring and regex walks. FolderType.No requires both the kind
        /// and no folder type, while any other value accepts every user-defined folder whatever its
        /// kind. The unfiltered walk instead requires an exact match of both the kind and this
        /// value.
        /// </summary>
        FolderType m_folderType;
        /// <summary>
        /// A value of 0 or less means no limit. Otherwise, each time an add pushes Count past the
        /// limit, the last entry in sort order is removed, so the lowest-sorting entries stay. For
        /// example, with a limit of 2, adding id 2 to {1, 3} removes 3.
        /// </summary>
        int m_nMaxItemCount;
        /// <summary>
        /// The first folder matched in folder mode, which the constructors then use as the parent
        /// for the second fill.
        /// </summary>
        private Item m_itemMatchingParent;
        /// <summary>
        /// Shared across all levels of the unfiltered walk's recursion. It is saved before each
        /// subtree and set back after it.
        /// </summary>
        private int nFolderNumber;
        private static Guid[] KINDS = {
            Kind.Alert,
            Kind.Bookmark,
            Kind.Camera,
            Kind.Folder,
            Kind.Hardware,
            Kind.InputEvent,
            Kind.Matrix,
            Kind.Metadata,
            Kind.Microphone,
            Kind.Output,
            Kind.PlaybackController,
            Kind.Preset,
            Kind.Role,
            Kind.Screen,
            Kind.Server,
            Kind.SmartWall,
            Kind.SmartWallPreset,
            Kind.Speaker,
            Kind.TimeProfile,
            Kind.TransactSource,
            Kind.TriggerEvent,
            Kind.User,
            Kind.View,
            Kind.ViewItemInstance,
            Kind.Window,
            Kind.WorkSpace
        };

        /// <summary>
        /// Matches the first run of digits, so "Cam 12b" gives 12 through GetOrdinalId(string).
        /// </summary>
        static Regex m_regexNumber = new Regex(@"(\d+)", RegexOptions.Compiled);
        public CMilestoneItemList(Guid kind, Regex regex, int nMaxItemCount=0, Item itemParent = null, bool bFolder = false)
        {
            // Folder mode runs two passes. The first pass is capped at 1, so only the
            // lowest-sorting matching folder stays. If no folder matches, the set stays empty.
            if (bFolder)
            {
                if (kind == Kind.Camera)
                    m_folderType = FolderType.UserDefined;
                else
                    m_folderType = FolderType.UserDefined;
                init(kind, regex, 1, itemParent);
                if (this.Count > 0)
                {
                    m_itemMatchingParent = this.ElementAt(0).item;
                    this.Clear();
                    m_folderType = FolderType.No;
                    init(kind, nMaxItemCount, m_itemMatchingParent);
                }
            }
            else
            {
                if (kind != Kind.Folder)
                    init(kind, regex, nMaxItemCount, itemParent);
                else
                {
                    // With a folder type other than No, the regex walk accepts user-defined
                    // folders by folder type alone. Camera then only decides where the walk starts
                    // and which children it goes into.
                    m_folderType = FolderType.UserDefined;
                    init(Kind.Camera, regex, nMaxItemCount, itemParent);    // Will be Folders, but they are "Children to Servers.  This way we can put views inside the folders
                }
            }
        }
        public CMilestoneItemList(Guid kind, String strContain, int nMaxItemCount, Item itemParent = null, bool bFolder = false)
        {
            // A null strContain falls back to the unfiltered fill. An empty string adds nothing,
            // so folder mode then ends with an empty set.
            if (bFolder)
            {
                m_folderType = FolderType.UserDefined;
                init(kind, strContain, 1, itemParent);
                if (this.Count > 0)
                {
                    m_itemMatchingParent = this.ElementAt(0).item;
                    this.Clear();
                    m_folderType = FolderType.No;
                    init(kind, nMaxItemCount, m_itemMatchingParent);
                }
            }
            else
            {
                init(kind, strContain, nMaxItemCount, itemParent);
            }
        }
        public CMilestoneItemList(Guid kind, int nMaxItemCount=0, Item itemParent =null)
        {
            init(kind, nMaxItemCount, itemParent);
        }
        private List<Item> GetItemList(Guid kind, Item itemParent)
        {
            // When a parent is given, the walk starts at the parent itself, so the parent can be
            // added too, not only its children.
            List<Item> itemList;
            if (itemParent != null)
            {
                itemList = new List<Item>(1);
                itemList.Add(itemParent);
            }
            else
            {
                itemList = Configuration.Instance.GetItemsByKind(kind);
            }
            return itemList;
        }
        void init(Guid kind, int nMaxItemCount, Item  itemParent)
        {
            // Any exception is written to the console and not rethrown, so the set keeps whatever
            // was added before the failure.
            try
            {
                m_nMaxItemCount = nMaxItemCount;
                this.recursiveElementsChildren(GetItemList(kind, itemParent), kind);
                NumberizeAllItems();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        void init(Guid kind, String strContain, int nMaxItemCount, Item itemParent)
        {
            if (strContain == null)
            {
                init(kind, nMaxItemCount, itemParent);
                return;
            }

            try
            {
                m_nMaxItemCount = nMaxItemCount;
                m_nFilterLength = strContain.Length;
               
                if(m_nFilterLength>0)
                {
                    this.recursiveElementsChildren(GetItemList(kind, itemParent), kind, strContain);
                }
                NumberizeAllItems();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        void init(Guid kind, Regex regex, int nMaxItemCount, Item itemParent=null)
        {
            try
            {
                m_nMaxItemCount = nMaxItemCount;
                this.recursiveElementsChildren(GetItemList(kind, itemParent), kind, regex);
                NumberizeAllItems();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Walks the set in sort order. A negative id gets the last seen id plus one, and any other
        /// id becomes the new last seen id. For example, ids 2, 5, -1, -1 become 2, 5, 6, 7. An id
        /// of 0 is not negative, so it stays 0.
        /// </summary>
        private void NumberizeAllItems()
        {
            int nOrdinalId = 0;
            for (int i = 0; i < this.Count; i++)
            {
                if (this.ElementAt(i).nOrdinalId < 0)
                {
                    this.ElementAt(i).nOrdinalId = ++nOrdinalId;
                }
                else
                {
                    nOrdinalId = this.ElementAt(i).nOrdinalId;
                }
            }
        }
        private void recursiveElementsChildren(List<Item> items, Guid kind)
        {
            if (items != null)
            {
                foreach (Item item in items)
                {
                    // Items are tagged with the number of the enclosing folder rather than a
                    // number taken from their own name.
                    if (item.FQID.Kind == kind && item.FQID.FolderType == m_folderType)
                    {
                        // nFolderNumber is the numeric name of the enclosing folder, or -1 (or 0
                        // before any folder is entered), so all items in folder "12" share id 12
                        // and are told apart by name.
                        this.Add(new AlphanumItem(item, nFolderNumber));
                        if (m_nMaxItemCount > 0 && this.Count > m_nMaxItemCount)
                        {
                            this.Remove(this.ElementAt(Count - 1));
                        }
                    }
                    // Camera Folders are children to Camera Folder Server
                    // For now I put them on the Camera Colder Server
                    if (item.HasChildren != HasChildren.No)
                    {
                        // Only servers, folders and items of the searched kind are opened.
                        // Children of any other kind are skipped.
                        if (item.FQID.Kind == Kind.Server || item.FQID.Kind == Kind.Folder || item.FQID.Kind == kind )
                        {
                            int nValue;
                            int nParentNumber = nFolderNumber;
                            // For example, a folder named "12" sets the number to 12, and a folder
                            // named "North" sets it to -1.
                            if (!int.TryParse(item.Name, out nValue))
                                nFolderNumber = -1;
                            else
                                nFolderNumber = nValue;


                            List<Item> aChildren = item.GetChildren();
                            recursiveElementsChildren(aChildren, kind);
                            // Back to the enclosing folder's number after the subtree, so siblings
                            // outside a numbered folder are not given its number.
                            nFolderNumber = nParentNumber > 0 ? nParentNumber : -1;
                        }
                    }
                }
            }
        }

        private void recursiveElementsChildren(List<Item> items, Guid kind, String strContain)
        {
            if (items != null)
            {
                foreach (Item item in items)
                {
                    bool bTest;
                    if (m_folderType == FolderType.No)
                    {
                        bTest = item.FQID.Kind == kind && item.FQID.FolderType == FolderType.No;
                    }
                    else
                        bTest = item.FQID.FolderType == FolderType.UserDefined;
                    if (bTest)
                    {
                        // string.IndexOf(string) is case-sensitive and uses the current culture.
                        // Matches are added with -1, so NumberizeAllItems numbers them in name
                        // order after any numbered entries.
                        int nOffset = item.Name.IndexOf(strContain);
                        if (nOffset >= 0)
                        {
                            this.Add(new AlphanumItem(item, -1));

                            if (m_nMaxItemCount > 0 && this.Count > m_nMaxItemCount)
                            {
                                this.Remove(this.ElementAt(Count - 1));
                            }
                        }
                    }
                    // Camera Folders are children to Camera Folder Server
                    // For now I put them on the Camera Colder Server
                    if (item.HasChildren != HasChildren.No)
                    {
                        if (item.FQID.Kind == Kind.Server || item.FQID.Kind == Kind.Folder || item.FQID.Kind == kind)
                        {
                            List<Item> aChildren = item.GetChildren();
                            recursiveElementsChildren(aChildren, kind, strContain);
                        }
                    }
                }
            }
        }
        private void recursiveElementsChildren(List<Item> items, Guid kind, Regex regex)
        {
            if (items != null)
            {
                foreach (Item item in items)
                {
                    bool bTest;
                    if (m_folderType == FolderType.No)
                    {
                        bTest = item.FQID.Kind == kind && item.FQID.FolderType == FolderType.No;
                    }
                    else
                        bTest = item.FQID.FolderType == FolderType.UserDefined;
                    if (bTest)
                    {
                        Match match = regex.Match(item.Name);
                        if (match.Success)
                        {
                            // For example, the pattern Cam(\d+) on "Cam07" gives 7 and so a
                            // NumberedItem. "Cam0", or a pattern with no capture groups, gives a
                            // number that is not above 0 and so an AlphanumItem.
                            int nOrdinalId = GetOrdinalId(match);
                            if (nOrdinalId > 0)
                                this.Add(new NumberedItem(item, nOrdinalId));
                            else
                                this.Add(new AlphanumItem(item));

                            if (m_nMaxItemCount > 0 && this.Count > m_nMaxItemCount)
                            {
                                this.Remove(this.ElementAt(Count - 1));
                            }
                        }
                    }
                    // Camera Folders are children to Camera Folder Server
                    // For now I put them on the Camera Colder Server
                    if (item.HasChildren != HasChildren.No)
                        // for folders to folders and views to folders
                    {
                        if (item.FQID.Kind == Kind.Server || item.FQID.Kind == Kind.Folder || item.FQID.Kind == kind)
                        {
                            List<Item> aChildren = item.GetChildren();
                            recursiveElementsChildren(aChildren, kind, regex);
                        }
                    }
                }
            }
        }
        private int GetOrdinalId(Match m)
        {
            if (m.Success)
            {
                // The loop starts at 1 because group 0 is the whole match. The first group that
                // matched decides the number.
                for (int i = 1; i < m.Groups.Count; i++)
                {
                    if (m.Groups[i].Success)
                    {
                        // A non-numeric or overflowing capture leaves the item unnumbered.
                        int nOrdinalId;
                        return int.TryParse(m.Groups[i].ToString(), out nOrdinalId) ? nOrdinalId : -1;
                    }
                }
            }
            return -1;
        }
        private int GetOrdinalId(string s)
        {
            Match match = m_regexNumber.Match(s);
            return GetOrdinalId(match);
        }

        /// <summary>
        /// A linear scan in sort order that returns the first entry with this id, or null. Entries
        /// from the same numbered folder can share an id, and then only the first is returned.
        /// </summary>
        public OrdinalItem GetItem(int nOrdinalId)
        {
            if (this.Count > 0)
            {
                IEnumerator e = this.GetEnumerator();
                while (e.MoveNext())
                {
                    OrdinalItem t = (OrdinalItem)(e.Current);
                    if (t.nOrdinalId == nOrdinalId)
                        return t;
                }
            }
            return null;
        }
        /// <summary>
        /// A linear scan by FQID.ObjectId that returns null when no entry matches.
        /// </summary>
        public OrdinalItem GetOrdinalItem(Guid guid)
        {
            foreach(OrdinalItem oitem in this)
            {
                if(oitem.item.FQID.ObjectId ==guid)
                {
                    return oitem;
                }
            }
            return null;
        }
    }
}
