using dorsato.root;
using dorsato.ToolBox;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace iPropertyBagExplorer.viewmodel
{
    /// <summary>
    /// Tree node view model wrapping one ObjProperty. Child view models are built recursively from
    /// the node's children at construction.
    /// </summary>
    public class PropertyBagItemVM : XObjectNotifier
    {
        #region fields

        protected bool _isSelected;
        protected bool _isExpanded;


        protected ObjProperty _node;

        protected PropertyBagVM _parentBagVm;
        protected PropertyBagItemVM _parentItem;
        protected List<PropertyBagItemVM> _children = new List<PropertyBagItemVM>();

        protected bool _omitXmlNamespaces = false;

        #endregion

        #region construction

        public PropertyBagItemVM()
        { }

        public PropertyBagItemVM(PropertyBagVM parentBag, PropertyBagItemVM parentItem, ObjProperty node)
        {
            this._node = node;
            this._parentBagVm = parentBag;
            this._parentItem = parentItem;
            // Builds the whole subtree under this node at once, so construction cost grows with
            // the size of the subtree.
            this.CopyChildren();
        }
        #endregion

        #region Properties

        public ObjProperty Node
        {
            get
            {
                return _node;
            }
            set
            {
                if (value == this._node) return;
                this._node = value;
                // The child list is rebuilt from the new node before it is raised.
                this.CopyChildren();
                NotifyPropertyChanged(() => Node);
                NotifyPropertyChanged(() => Children);
                NotifyPropertyChanged(() => Containers);
            }
        }

        /// <summary>
        /// Gets/Sets the string value of the node
        /// </summary>
        public string StringValue
        {
            get
            {
                return this._node == null ? null : this._node.StringValue;
            }
            set
            {
                if (this._node == null || value == this._node.StringValue) return;
                // Only leaf nodes take a new value; a node with children ignores the set.
                if (this._node.HasChildren) return;
                this._node.Value = value;
                this.NotifyPropertyChanged(() => StringValue);
                this.NotifyPropertyChanged(() => XmlString);
                this.NotifyPropertyChanged(() => JsonString);

            }
        }

        /// <summary>
        /// gets the type name of the node value
        /// </summary>
        public string ValueTypeName
        {
            get
            {
                return this._node == null ? null : this._node.ValueTypeName;
            }
        }

        /// <summary>
        /// gets the number of all items below this node, including nested ones
        /// </summary>
        public int ItemsCount
        {
            get
            {
                if (this._children == null) return 0;
                // Counts every descendant. For example, two children, one of which has three
                // children of its own, gives 2 + 3 = 5.
                int count = this._children.Count;
                foreach (var child in this._children)
                {
                    count += child.ItemsCount;
                }
                return count;
            }
        }

        /// <summary>
        /// gets the number of all bags (items with children) below this node, including nested ones
        /// </summary>
        public int BagsCount
        {
            get
            {
                if (this._children == null || this._children.Count <= 0) return 0;
                int count = 0;
                foreach (var child in this._children)
                {
                    // A child counts as a bag when it has at least one child of its own; this node
                    // itself is not counted. Attributes are not excluded here, unlike IsContainer.
                    if (child._children != null && child._children.Count > 0) count++;
                    count += child.BagsCount;
                }
                return count;
            }
        }

        private void CopyChildren()
        {
            if (this._children != null) _children.Clear();
            // After this, _children is null, not empty, when the node has no children. Callers
            // test for null.
            this._children = null;

            PropertyBag bag = this._node == null ? null : this._node.Children;
            if (bag == null || bag.Count <= 0) return;
            this._children = new List<PropertyBagItemVM>();
            foreach (var child in bag)
            {
                this._children.Add(new PropertyBagItemVM(this._parentBagVm, this, child));
            }

        }

        public IList<PropertyBagItemVM> Containers
        {
            get
            {
                if (this._children == null) return null;
                var list = this._children.Where(i => i.IsContainer).ToList();
                // Returns null rather than an empty list when no child is a container.
                return list == null || list.Count <= 0 ? null : list;
            }
        }
        /// <summary>
        /// gets/sets the list all immediate children
        /// </summary>
        public IList<PropertyBagItemVM> Children
        {
            get
            {
                return _children;
            }
            protected set
            {
                if (value == this._children) return;
                if (value == null)
                    this._children = null;
                else
                    this._children = value.ToList();
                NotifyPropertyChanged(() => Children);
                NotifyPropertyChanged(() => Containers);
            }
        }

        /// <summary>
        /// gets the nmae of the node or if defined in the xml schemaName of the xsd:element
        /// </summary>
        public string NodeName
        {
            get
            {
                var mode = this._parentBagVm == null ? BagViewMode.viewAll : _parentBagVm.ViewMode;
                // In xsd view mode, the name shown is taken from a child item such as name or ref.
                return mode == BagViewMode.viewXsd ? XSDName : _node.Name;
            }
        }

        public string XSDName
        {
            get
            {
                // A leaf node has no child to take a name from, so it uses its own name.
                if (_children == null) return _node == null ? null : _node.Name;

                var schemaNameItem = _children.FirstOrDefault(item =>
                {

                    if (item.Node == null) return false;
                    string localName = item.Node.LocalNameNoNamespace()?.Trim();
                    if (string.IsNullOrEmpty(localName)) return false;
                    // The first three names match regardless of case; ObjectName must match case
                    // exactly.
                    return string.Compare(localName, "name", true) == 0 ||
                        string.Compare(localName, "title", true) == 0 ||
                        string.Compare(localName, "ref", true) == 0 ||
                        string.Compare(localName, "ObjectName") == 0;

                });
                string schemaName = schemaNameItem?.Node?.ValueAsString;

                // Falls back to the node's value when it has no name.
                string name = _node == null ? null : _node.Name ?? _node.ValueAsString;

                return !string.IsNullOrEmpty(schemaName) ? schemaName : name;
            }

        }

        /// <summary>
        /// gets/sets the parent bag node
        /// </summary>
        public PropertyBagItemVM ParentItem
        {
            get
            {
                return _parentItem;
            }
            set
            {
                if (value == this._parentItem) return;
                this._parentItem = value;
                NotifyPropertyChanged(() => ParentItem);
            }
        }

        /// <summary>
        /// gets true if the underlying node is a xml attribute
        /// </summary>
        public bool IsXmlAttribute
        {
            get
            {
                return this._node != null && this._node.IsXmlAttribute;
            }
        }

        /// <summary>
        ///  gets true if this is a property bag; does not contain a value but contains
        ///  one or several child nodes
        /// </summary>
        public bool IsContainer
        {
            get
            {
                // Attributes are never shown as containers, even if they have children.
                return this._children != null && this._children.Count > 0 && !IsXmlAttribute;
            }
        }

 

        /// <summary>
        ///  gets true if this node is in fact a bag that can have child nodes
        /// </summary>
        public bool IsValueBag
        {
            get
            {
                // True when the node has a child bag, even an empty one, unlike IsContainer, which
                // needs at least one child.
                return this._node != null && this._node.Children != null;
            }
        }

        /// <summary>
        /// gets or sets true if this node is expanded in the tree view control
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (value == this._isExpanded) return;
                this._isExpanded = value;
                NotifyPropertyChanged(() => IsExpanded);
            }
        }

        /// <summary>
        /// Determines if the node is selected in the tree view control
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (value == this._isSelected) return;
                this._isSelected = value;
                NotifyPropertyChanged(() => IsSelected);
                // A single & evaluates both sides, which is harmless here. Only selecting pushes
                // this item to the bag; clearing the selection leaves the bag's SelectedItem
                // unchanged.
                if (_parentBagVm != null & value) _parentBagVm.SelectedItem = this;
            }
        }

        /// <summary>
        /// Determines whether to omit xml namespaces in the serialized xml string
        /// </summary>
        public bool OmitXmlNamespaces
        {
            get
            {
                return _omitXmlNamespaces;
            }
            set
            {
                if (value == this._omitXmlNamespaces) return;
                this._omitXmlNamespaces = value;
                NotifyPropertyChanged(() => OmitXmlNamespaces);
                NotifyPropertyChanged(() => XmlString);
            }
        }
        /// <summary>
        /// returns the node serialized as xml string
        /// </summary>
        public string XmlString
        {
            get
            {
                // Output follows OmitXmlNamespaces; changing that flag raises XmlString.
                return this._node == null ? null : _node.ToXmlString(true, 0, this._omitXmlNamespaces);
            }
        }

        /// <summary>
        /// returns the node serialized as json string
        /// </summary>
        public string JsonString
        {
            get
            {
                return this._node == null ? null : JsonConvert.SerializeObject(this._node, Formatting.Indented);
            }
        }

        /// <summary>
        /// returns the type name of the source data the node was read from
        /// </summary>
        public string SourceDataTypeName
        {
            get
            {
                return this._node == null ? null : _node.SourceDataTypeName;
            }
        }
        #endregion

        /// <summary>
        /// Expands this item and every ancestor found through the bag, walking the data parent
        /// chain up to the root.
        /// </summary>
        private void ExpandParents()
        {
            this.IsExpanded = true;
            if (this._parentBagVm == null) return;
            for (ObjProperty parent = this._node.Parent; parent != null; parent = parent.Parent)
            {
                PropertyBagItemVM item = this._parentBagVm.FindItem(parent, false);

                if (item != null) item.IsExpanded = true;
            }

        }
        public PropertyBagItemVM FindDataItem(ObjProperty dataItem, bool expandParentItems)
        {
            // The dataItem == this._node check comes before the null check, so a null dataItem
            // matches a node whose _node is null.
            if (dataItem == this._node)
            {
                if (expandParentItems) ExpandParents();
                return this;
            }


            if (dataItem == null || this.Children == null) return null;
            // The direct children are checked first, so a direct child is returned before any
            // deeper match.
            PropertyBagItemVM item = this.Children.FirstOrDefault(i => i._node == dataItem);
            if (item != null)
            {
                if (expandParentItems) ExpandParents();
                return item;
            }
            foreach (var child in this.Children)
            {
                if (child.Node == dataItem)
                {
                    if (expandParentItems) ExpandParents();
                    return child;
                }


                // Depth-first search. Each level that returns a match calls ExpandParents again,
                // which repeats the expansion on every level up.
                item = child.FindDataItem(dataItem, expandParentItems);
                if (item != null)
                {
                    if (expandParentItems) ExpandParents();
                    return item;
                }
            }
            return null;
        }

    }

    public static class PropertyBagExt
    {
        /// <summary>
        /// Drops the text up to and including the first colon. For example, "xsd:name" gives
        /// "name", and a name with no colon comes back unchanged.
        /// </summary>
        public static string LocalNameNoNamespace(this ObjProperty node)
        {
            if (node == null) return null;
            var name = node.LocalName;
            int pos = string.IsNullOrEmpty(name) ? -1 : name.IndexOf(':');
            if (pos < 0) return name;
            return (name.Substring(pos + 1));
        }
    }
}
